/*
 * Base class holding one read-only string, set only through a protected constructor.
 */
using UnityEngine;

public class StringEnum
{
    public string Value { get; private set; }

    protected StringEnum(string s)
    {
            Value = s;
    }
}
