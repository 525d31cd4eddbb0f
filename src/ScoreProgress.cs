/*
 * Score bar with three star markers. init stores the level's three thresholds, sets the bar's full
 * value to 1.2 times the third, places the stars, and then listens for score changes. Each update
 * fills the bar and activates any star whose threshold has been reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreProgress : MonoBehaviour
{
    GameStatus game_status;
    int[] stars_scores;
    bool[] activated_stars;
    float max_score;

    public UIProgressBar score_progress;
    public UIWidget starsPlace;
    public List<UI2DSprite> stars;

    public AudioClip Sound_Star;
    public Sprite spriteStarActive;
    public Sprite spriteStarNotActive;
    public bool starsOnCircle;
    public bool rotateStars;

    public void init(GameStatus newGameStatus, LevelInfo level)
    {
        game_status = newGameStatus;
        stars_scores = new int[] { level.starScore1, level.starScore2, level.starScore3 };
        activated_stars = new bool[3];
        // Example: starScore3 1000 gives max_score 1200, so the third star sits at about 83% of
        // the bar.
        max_score = Mathf.RoundToInt(level.starScore3 * 1.2f);

        initStars();
        initProgress();
    }

    void updateScore()
    {
        int score = game_status.score;
        float scale = getScoreScale(score);
        
        for (int i = 0; i < 3; i++)
        {
            if (score >= stars_scores[i])
            {
                activateStar(i);
            }
        }

        score_progress.value = scale;
    }

    private float getScoreScale(int score)
    {
        // Float division, capped at 1.
        float scale = score / max_score;
        return Mathf.Min(scale, 1);
    }

    void initProgress ()
    {
        updateScore();
        game_status.signalScoreChanged.AddListener(updateScore);
    }

    void initStars()
    {
        for (int i = 0; i < 3; i++)
        {
            UI2DSprite star = stars[i];
            star.sprite2D = spriteStarNotActive;
            int score = stars_scores[i];
            var scale = getScoreScale(score);
            var localPosition = star.transform.localPosition;

            // On a circle, scale 0 maps to 180 degrees (left end) and 1 to 0 degrees (right end).
            // x spans half the width each way, and y rises with the height. Example: scale 0.5
            // gives 90 degrees, x 0 and y at full height.
            if (starsOnCircle)
            {
                var angle = (1 - scale) * 180;
                localPosition.y = starsPlace.height * Mathf.Sin(angle * Mathf.Deg2Rad);
                localPosition.x = starsPlace.width * 0.5f * Mathf.Cos(angle * Mathf.Deg2Rad);

                if (rotateStars)
                {
                    // Rotating by angle minus 90 keeps a star at the top (90 degrees) upright.
                    star.transform.eulerAngles = new Vector3(0, 0, angle - 90);
                }

            }
            else
            {
                localPosition.y = 0;
                localPosition.x = starsPlace.width * scale;
            }
            
            star.transform.localPosition = localPosition;
        }
    }

    void activateStar(int i)
    {
        // activated_stars limits the sound and sprite swap to the first time each threshold is
        // passed; stars are never deactivated.
        if (!activated_stars[i])
        {
            activated_stars[i] = true;
            SoundManager.playEffect(Sound_Star);
            stars[i].sprite2D = spriteStarActive;
        }
    }
}
