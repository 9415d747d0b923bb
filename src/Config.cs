/*
 * Holds three constant integer limits named for corridor and room generation cycles.
 */
using UnityEngine;

public static class Config{

	public const int MAX_CORRIDOR_FINDER_GEN_CYCLE = 15;

	public const int MAX_CORRIDOR_MODULE_INSTANCIATOR_CYCLE = 30;

	public const int MAX_ROOM_PLACEMENT_ITERATIONS = 10;
}
