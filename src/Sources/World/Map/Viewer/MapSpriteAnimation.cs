/*
 * Cycles a SpriteRenderer through sprites at FPS frames per second while the current state allows
 * it, and setState restarts from frame zero. The frame is elapsed time times FPS, wrapped by the
 * sprite count: at FPS 4 with 3 sprites, after 1.3 s it shows frame 5 % 3 = 2. When playback is
 * off, the last frame shown stays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.World.Map.Viewer
{
    public class MapSpriteAnimation : MonoBehaviour
    {
        [NonSerialized] public int FPS = 1;
        [NonSerialized] public List<string> visibleInStates;
        [NonSerialized] public List<Sprite> sprites;

        private SpriteRenderer spriteRenderer;
        private bool playing = true;
        private float time;

        // The frames play only in the listed states (in any state when none is listed).
        public void setState(string stateId)
        {
            playing = visibleInStates == null || visibleInStates.Count == 0 || visibleInStates.Contains(stateId);
            time = 0;
        }

        private void Update()
        {
            if (!playing || sprites == null || sprites.Count == 0 || FPS <= 0)
                return;
            if (spriteRenderer == null)
                spriteRenderer = GetComponent<SpriteRenderer>();
            time += Time.deltaTime;
            spriteRenderer.sprite = sprites[(int)(time * FPS) % sprites.Count];
        }
    }
}
