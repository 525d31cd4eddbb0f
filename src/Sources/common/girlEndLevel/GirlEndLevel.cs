/*
 * End-of-level character animation on a DragonBones renderer. showJarAnimation plays the start
 * clip once, then loops the jar clip and raises signalStartAnimationEnded. hideJarAnimation plays
 * the down clip once and then loops the clap clip. A missing clip is logged as an error and its
 * step is skipped.
 */
using DragonBones;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.common.girlEndLevel
{
    public class GirlEndLevel : MonoBehaviour
    {
            [SerializeField]
            DragonBonesClip clipStart;
        
            [SerializeField]
            DragonBonesClip clipLoopJar;
        
            [SerializeField]
            DragonBonesClip clipDown;
        
            [SerializeField]
            DragonBonesClip clipLoopClap;

            [SerializeField] 
            UIDragonBones dragonBonesRenderer;

            public SignalVoid signalStartAnimationEnded = new SignalVoid();
        
            public void showJarAnimation()
            {
                if (DragonBonesClip.isValid(clipStart))
                {
                    // showLoopJarAnimation runs as the completion callback of this single
                    // playback.
                    dragonBonesRenderer.playClip(clipStart, 1, showLoopJarAnimation);
                } else
                {
                    // With no start clip the callback never runs, so signalStartAnimationEnded is
                    // not raised and listeners such as ScorePanel.showScore are not called.
                    Debug.LogError("ClipStart in GirlEndLevel is missing");
                }
            }
        
            public void hideJarAnimation()
            {
                if (DragonBonesClip.isValid(clipDown))
                {
                    dragonBonesRenderer.playClip(clipDown, 1, showLoopClapAnimation);
                } else
                {
                    Debug.LogError("ClipDown in GirlEndLevel is missing");
                }
            }

            private void showLoopJarAnimation()
            {
                if (DragonBonesClip.isValid(clipLoopJar))
                {
                    dragonBonesRenderer.playInifiniteClip(clipLoopJar);
                } else
                {
                    Debug.LogError("ClipLoopJar in GirlEndLevel is missing");
                }
                // The signal is raised even when the loop clip is missing, so the score reveal
                // does not depend on that clip.
                signalStartAnimationEnded.Invoke();
                
            }
            private void showLoopClapAnimation()
            {
                if (DragonBonesClip.isValid(clipLoopClap))
                {
                    dragonBonesRenderer.playInifiniteClip(clipLoopClap);
                }  else
                {
                    Debug.LogError("ClipLoopClap in GirlEndLevel is missing");
                }
            }

    }
}
