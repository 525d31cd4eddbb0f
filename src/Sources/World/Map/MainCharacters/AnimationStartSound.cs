/*
 * Plays a sound clip on the AudioSource of the animated object while an Animator state is active,
 * and fades its volume by the object's distance from the camera. Unity calls OnStateEnter,
 * OnStateUpdate and OnStateExit as the state is entered, kept and left. Entry resets the counters
 * and makes the first play. Each update reruns the play-or-repeat check and the volume
 * calculation, and exit stops the source. The repeat mode decides whether later plays follow after
 * a pause, and canPlaySound lets a subclass block a play.
 */
using UnityEngine;
using Sources.World.Map.Isometry;

namespace Sources.World.Map.MainCharacters
{
    public class AnimationStartSound : StateMachineBehaviour
    {
		public enum Repeat
		{
			Once,
			Infinite,
			MultipleTimes
		}

		public AudioClip sound;
		public Repeat repeat = Repeat.Once;
		public int repeatTimes;
		public float pauseBetweenRepeat;

		private bool isPlaying;
		private AudioSource source;
		private int playedTimes = 0;
		private float sinceLastTime = 0f;
		private IsoInput input;

		private const float MAX_VOLUME_DISTANCE = 1f;
		private const float MIN_VOLUME_DISTANCE = 8f;

		/// <summary>
		/// The counters are reset here because the fields keep their values between entries;
		/// without the reset a later entry would start with the old playedTimes and skip the first
		/// play.
		/// </summary>
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			source = animator.gameObject.GetComponent<AudioSource>();
			input = IsoInput.currentInput;

			playedTimes = 0;
			isPlaying = false;
			sinceLastTime = 0f;

			if (source != null && input != null) {
				startPlaying();
			}else{
				Debug.LogError("Can't play sound. AudioSource missing: " + animator.gameObject.name);
			}
        }

		/// <summary>
		/// Checked before every play, the first one included; the base version never blocks a play.
		/// </summary>
		protected virtual bool canPlaySound()
		{
			return true;
		}

		private void startPlaying()
		{
			if(isPlaying == false){
				isPlaying = true;
				source.clip = sound;
				updateSound();
			}
		}

		private void updateSound()
		{
			if(SoundManager.isSoundOn){
				if(source.isPlaying == false && canPlaySound()){
					if(playedTimes == 0){
						playSoundImmediate();
					}else if(repeat != Repeat.Once){
						// repeatTimes counts every play, the first included: with 3, plays happen
						// at playedTimes 0, 1 and 2, and at 3 the check fails and no more follow.
						if(playedTimes < repeatTimes || repeat == Repeat.Infinite){
							playSoundAfterDelay();
						}						
					}
				}

				Vector3 cameraPos = input.getCameraPosition();
				Vector3 soundPos = source.transform.position;
				soundPos.z = 0;
				cameraPos.z = 0;

				float distance = Vector3.Distance(cameraPos, soundPos);

				// z is zeroed above, so only x and y separation counts.
				if(distance > MIN_VOLUME_DISTANCE){
					source.volume = 0; // mute
				}else if(distance < MAX_VOLUME_DISTANCE){
					source.volume = 1;
				}else{
					// Linear fade between the two distances: at 4.5 units, 1 - (4.5 - 1) / (8 - 1)
					// gives 0.5.
					source.volume = 1 - (distance - MAX_VOLUME_DISTANCE) / (MIN_VOLUME_DISTANCE - MAX_VOLUME_DISTANCE);
				}
			}else if(source.isPlaying){
				source.Stop();
			}
		}

		private void playSoundImmediate()
		{
			playedTimes++;
			sinceLastTime = 0f;
			source.PlayOneShot(sound);
		}

		private void playSoundAfterDelay()
		{
			// sinceLastTime only grows on frames that reach this branch while the source is not
			// playing; a pause of 0.0001 or less plays at once.
			if(sinceLastTime > pauseBetweenRepeat || pauseBetweenRepeat <= 0.0001){
				playSoundImmediate();
            }else{
				sinceLastTime += Time.deltaTime;
			}
		}

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(source != null){
				source.Stop();
				source.clip = null;
			}			
        }

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
            if(source != null && input != null){
				updateSound();
			}
        }
    }
}
