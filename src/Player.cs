/*
 * Adds stamina, footstep audio and a death trigger to a player moved by FirstPersonDrifter. Update
 * raises fatigue while Run is held and lowers it otherwise. Past fatigueLimit the player is tired:
 * speeds sink toward half the walk speed and a looping breath clip grows louder until fatigue
 * reaches zero. Footsteps play only while grounded with a move key held, and touching a collider
 * named Shadow blackens the screen and calls LevelGenerator.Quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;



using UnityEngine;
using Alrato.Grid;

    public class Player : MonoBehaviour
    {

        private float fatigue;
        private bool tired;
        private float savedRunSpeed;
        private float savedWalkSpeed;


        private float slowSpeed;

        public AudioClip  tiredSound;

        private AudioSource soundSource;

        private FirstPersonDrifter drifter;

        public AudioClip[] clips;

        private AudioSource steps;

        private bool moving;

        private float timeBetweenSteps = 0.5f;
        private float soundLimit = 4f;

        private float fatigueLimit = 10f;

        
        void Start()
        {
            drifter = GetComponent<FirstPersonDrifter>();
            // Base speeds are saved before any change so Update can restore them; slowSpeed is
            // half the walk speed, e.g. walk 6 gives 3.
            savedRunSpeed = drifter.runSpeed;
            savedWalkSpeed = drifter.walkSpeed;
            slowSpeed = drifter.walkSpeed / 2;

            soundSource = gameObject.AddComponent<AudioSource>();
            soundSource.clip = tiredSound;
            soundSource.volume = 0f;
            soundSource.Play();
            soundSource.loop = true;

            
           steps = gameObject.AddComponent<AudioSource>();
           steps.loop = false;
           moving = false;
        }

        /// <summary>
        /// Each pass waits timeBetweenSteps, which is read fresh every time, then plays a random
        /// clip at volume 0.2. Setting moving keeps Update from starting a second copy.
        /// </summary>
        IEnumerator walkSound()
        {
            moving = true;

            while(true)
            {
                yield return new WaitForSeconds(timeBetweenSteps);
                steps.clip = clips[UnityEngine.Random.Range(0,clips.Length)];
                steps.volume = 0.2f;
                steps.Play();
            }
        }

        void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }

            if(!drifter.enabled)
            {
                // StopAllCoroutines halts walkSound; fatigue 0 also clears tired further down in
                // this same frame.
                StopAllCoroutines();
                moving = false;
                fatigue = 0f;
                soundSource.volume = 0f;
                drifter.runSpeed = savedRunSpeed;
                drifter.walkSpeed = savedWalkSpeed;
            }

            if (!drifter.grounded)
            {
                StopAllCoroutines();
                moving = false;
            }
            else if (Input.GetButton("Horizontal") || Input.GetButton("Vertical"))
            {
                if (!moving)
                    StartCoroutine(walkSound());
            }
            else if (!Input.GetButton("Horizontal") && !Input.GetButton("Vertical"))
            {
                StopAllCoroutines();
                moving = false;
            }      
  
            if (Input.GetButton("Run"))
            {

                // While not tired, running fills fatigue at 1 per second with 0.3 s steps; once
                // tired, holding Run drains it at 0.7 per second with 0.5 s steps.
                if (!tired)
                {
                    fatigue += 1f * Time.deltaTime;
                    timeBetweenSteps = 0.3f;
                }
                else
                {
                    timeBetweenSteps = 0.5f;
                    fatigue -= 0.7f * Time.deltaTime;

                }

            }
            else
            {

                if (fatigue > 0)
                {

                    if (!tired)
                    {
                        fatigue -= 1f * Time.deltaTime;

                    }
                    else
                    {
                        fatigue -= 0.7f * Time.deltaTime;

                    }
                }
            }

            if(!Input.GetButton("Run"))
            {
                 timeBetweenSteps = 0.5f;
            }

            if (fatigue > soundLimit)
            {
                // Breath volume rises above soundLimit: fatigue 8 gives (8 - 4) / (10 * 4) = 0.1.
                soundSource.volume = (fatigue - soundLimit) / (fatigueLimit * soundLimit);
            }

            if (tired)
            {
                // While tired this overrides the value above with fatigue / (10 / 6) / 40, so
                // fatigue 10 gives 0.15 and 5 gives 0.075.
                soundSource.volume = fatigue / (fatigueLimit / (fatigueLimit - soundLimit)) / (fatigueLimit * soundLimit);
            }

 
            // Crossing fatigueLimit sets tired and clamps fatigue to 10, so recovery always starts
            // from the cap.
            if (fatigue > fatigueLimit)
            {
                tired = true;
                fatigue = fatigueLimit;
            }

            if (fatigue <= 0)
            {
                tired = false;
            }


            if (tired)
            {

                // Speeds drop 0.2 per frame, so how fast the slowdown happens depends on frame
                // rate; once run speed reaches slowSpeed, both speeds snap to it.
                if (drifter.runSpeed > slowSpeed)
                {
                    drifter.runSpeed -= 0.2f;
                    drifter.walkSpeed -= 0.2f;
                }
                else
                {
                    drifter.runSpeed = drifter.walkSpeed = slowSpeed;
                }
                
            }
            else
            {
                drifter.runSpeed = savedRunSpeed;
                drifter.walkSpeed = savedWalkSpeed;
            }
        }

        void OnTriggerEnter(Collider col)
        {

            print(col.name);
            if (col.name == "Shadow")
            {
				Debug.Log("QUIT");
                LevelGenerator.Instance.GetComponent<ScreenFade>().SetBlack();
                LevelGenerator.Instance.Quit();
            }
        }
    }
