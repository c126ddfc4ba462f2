/*
 * Holds a character's animations by name, fills their frame arrays from cached textures, and
 * advances the named one on each update. Animations are added first, then loadFrames loads every
 * frame, and only then can play return textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Chameleon;

namespace Chameleon
{
    public class AnimationManager
    {
        protected Dictionary<string, Animation> animations;
        protected TextureManager textureManager;

        public Dictionary<string, Animation> Animations
        {
            get { return animations; }
        }

        public AnimationManager(ChameleonGame game)
        {
            textureManager = game.TextureManager;
            animations = new Dictionary<string, Animation>();
        }

        public void add(Animation anim)
        {
            // Dictionary.Add throws if an animation with the same name was already added.
            animations.Add(anim.name, anim);
        }

        public void loadFrames()
        {
            foreach (KeyValuePair<string, Animation> pair in animations)
            {
                Animation anim = pair.Value;
                // Frame i of an animation named cam_on is loaded as frames/cam_on00,
                // frames/cam_on01 and so on, with a two-digit index.
                for (int i = 0; i < anim.frameCount; i++)
                {
                    anim.frames[i] = textureManager.Get(
                        String.Format("frames/" + anim.name + "{0:00}", i)
                    );
                }
            }
        }

        public Texture2D play(string name, GameTime gameTime)
        {
            // An unknown name yields null rather than an exception.
            if (animations.ContainsKey(name))
            {
                // Passes only the millisecond component of the elapsed time.
                return animations[name].animate(gameTime.ElapsedGameTime.Milliseconds);
            }

            return null;
        }
    }
}
