/*
 * A wall switch that keeps its own on or off state and, through setCams, toggles up to two cameras
 * named in its fields. Draw shows the matching texture once loadTextures has loaded both. flip
 * changes only the switch's own state; cameras change only through setCams.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Chameleon;

namespace Chameleon.Physics
{
    public class CamSwitch : DrawableGameComponent
    {
        public bool on;
        /// <summary>
        /// Names of the cameras this switch controls; the default "null" text matches only a camera
        /// actually named "null".
        /// </summary>
        public string cameras, cameras2;
        protected int width = 30, height = 50;
        protected Rectangle rect;
        
        protected ChameleonGame game;
        protected SpriteBatch spriteBatch;
        protected Texture2D onTex, offTex;

        public Rectangle Rect
        {
            get { return rect; }
        }

        public CamSwitch(ChameleonGame game, Vector2 pos) : base(game)
        {
            this.game = game;
            this.spriteBatch = game.SpriteBatch;
            // The 30 by 50 rectangle has its top-left corner at pos.
            rect = new Rectangle((int)pos.X, (int)pos.Y, width, height);
            cameras = "null";
            cameras2 = "null";
            on = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Draws nothing until loadTextures has run.
            if (onTex == null || offTex == null)
                return;

            if (on)
            {
                spriteBatch.Draw(
                    onTex,
                    new Rectangle(
                        rect.X - (int)game.CameraOffset.X,
                        rect.Y - (int)game.CameraOffset.Y,
                        rect.Width,
                        rect.Height
                    ),
                    Color.White
                );
            }
            else
            {
                spriteBatch.Draw(
                    offTex,
                    new Rectangle(
                        rect.X - (int)game.CameraOffset.X,
                        rect.Y - (int)game.CameraOffset.Y,
                        rect.Width,
                        rect.Height
                    ),
                    Color.White
                );
            }

            base.Draw(gameTime);
        }

        public void setCams()
        {
            foreach (Camera c in game.Cameras)
            {

                // Each matching camera is flipped once per call, so a second call restores it; a
                // camera named in both fields is still flipped only once.
                if (cameras.Equals(c.name) || cameras2.Equals(c.name))
                {
                    c.flip();
                }
            }
        }

        public void flip()
        {
            if (on)
                on = false;
            else
                on = true;
        }

        public void loadTextures()
        {
            onTex = game.TextureManager.Get("frames/switch_on00");
            offTex = game.TextureManager.Get("frames/switch_off00");
        }
    }
}
