/*
 * Plays a frame animation by showing one child mesh object at a time, in name order. Initialize
 * runs once and hides every frame but the first. Reset, which also runs on enable, rewinds to
 * frame 0, and Update steps one frame every speed seconds.
 */
using UnityEngine;
using System;

public class FlipBook : MonoBehaviour {	
		public float speed;	
		public bool repeat;
	    	
		private float timer;
		
        private MeshFilter[] meshFilters;
        private int index;		
	
        private bool initialized = false;

        private void Initialize()
        {
            if (initialized)
            {
                return;
            }

            meshFilters = GetComponentsInChildren<MeshFilter>();
			// Sort it alphabetically.
			Array.Sort(meshFilters, 
			           delegate(MeshFilter mf1, MeshFilter mf2) 
			           { return mf1.name.CompareTo(mf2.name); });

			// Starts at 1, so the first frame by name keeps whatever active state it already has.
			for (int i = 1; i < meshFilters.Length; i++)
            {		
				
                Util.SetActiveRecursivelyWithoutLeakingMemory(meshFilters[i].gameObject, false);
            }			
            index = 0;
            
            initialized = true;
        }
		
		void OnEnable()
		{
			Reset();
		}

        public void Reset()
        {
            Initialize();

            for (int i = 1; i < meshFilters.Length; i++)
            {	
                Util.SetActiveRecursivelyWithoutLeakingMemory(meshFilters[i].gameObject, false);
            }
			
			index = 0;
			timer = 0;
        }
		
		// Update is called once per frame
		void Update () 
		{
			if (!initialized || meshFilters.Length == 0){
				return;
			}
			
			timer += Time.deltaTime;
		
			if (timer < speed)
				return;
		
			// Subtracting keeps the overshoot, but at most one frame advances per Update, however
			// large timer grows.
			timer -= speed;
							
			int prevIndex = index;
			
			// Without repeat the index stops on the last frame, which is then switched off and on
			// again at each step; with repeat and 4 frames, the index wraps from 3 to 0.
			if (index + 1 < meshFilters.Length || repeat) index = (index + 1) % meshFilters.Length;
			
			Util.SetActiveRecursivelyWithoutLeakingMemory(meshFilters[prevIndex].gameObject, false);						
			Util.SetActiveRecursivelyWithoutLeakingMemory(meshFilters[index].gameObject, true);			
			
		}
	}
