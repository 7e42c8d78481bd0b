/*
 * Sounds an alarm and summons active hunters to the player, nearest first. Act restarts the alarm
 * coroutine and collects hunters whose on flag is set. It sorts them by squared distance to the
 * player and calls the nearest minHunters without any range check. Hunters after those, up to
 * maxHunters, are called only while they lie within maxDistance. RepeatSound replays the clip back
 * to back until duration seconds are covered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;


public class ActionCallHuntersToPlayer : Action
{

		public int minHunters;
		public float maxDistance = 99999;
		public int maxHunters = 2;
		public float duration = 15;
        public string sound = "Buzzer(HunterAlarm)";
		

    public override void Act (Agent subject)
    {		
				// Stopping first makes a repeated Act restart the alarm instead of running two
				// sound loops at once.
				base.StopAllCoroutines ();
				base.StartCoroutine("RepeatSound");
				
				List<AgentHunter> cHunters = new List<AgentHunter>();
				IEnumerable<Agent> hunters = Agent.GetAllAgents(Agent.AgentType.Hunter);
				
				foreach(Agent h in hunters)
					if(h.on)
						cHunters.Add(h as AgentHunter);
				
				cHunters.Sort((AgentHunter c1, AgentHunter c2) => 
                              (Stage.instance.playerAgent.transform.position - c1.transform.position).sqrMagnitude.CompareTo((Stage.instance.playerAgent.transform.position - c2.transform.position).sqrMagnitude));
				
				for(int i = 0; i < minHunters; i++)
				{
					if(i >= cHunters.Count)
						break;
					
					cHunters[i].CallToPosition(Stage.instance.playerAgent.transform, 15, true);
				}
				
				// The list is sorted, so the first hunter beyond maxDistance ends the loop because
				// every later one is farther. With minHunters 1 and maxHunters 2, the
				// second-nearest hunter is called only if it is in range.
				for(int i = minHunters; i < maxHunters; i++)
				{
					if(i >= cHunters.Count)
						break;
					
					if(Vector3.Distance(Stage.instance.playerAgent.transform.position, cHunters[i].transform.position) < maxDistance)
						cHunters[i].CallToPosition(Stage.instance.playerAgent.transform, 15, true);
					else
						break;
				}

    }
	
		IEnumerator RepeatSound()
		{
			float timeRemaining = duration;
            
			// Nothing plays if there is no audio manager or the named sound is missing.
			if (AudioManager.instance != null && AudioManager.instance.dict.ContainsKey(sound))
			{
				float cliplength = AudioManager.instance.dict[sound].clip.length;
				
				// Example: a duration of 15 and a 4 second clip play at 0, 4, 8 and 12 seconds
				// while the remaining time goes 15, 11, 7, 3, -1.
				while(timeRemaining > 0)
				{
					AudioManager.OneShot(sound);
					timeRemaining -= cliplength;
					yield return new WaitForSeconds(cliplength);
				}
			}
		}

}
