/*
 * Controls the chameleon player, who becomes hidden by wearing the same pattern as the background
 * area it stands in, and who takes patterns from areas with its tongue. Update runs the base
 * Person update and recomputes visibility against every background area. While stealing, it
 * replaces the texture with the tongue animation for up to tongueTime seconds. Draw applies the
 * current pattern through a shader effect. Animations are looked up as name plus a suffix, so the
 * player's name must match the cham prefix used in loadAnimations.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Chameleon.Physics;

namespace Chameleon
{
    public class Player : Person
    {
        public Texture2D currentPattern;
        protected Effect patternEffect;

        protected bool isVisible;
        protected bool isStealing;

        protected float tongueTime = 0.7f;
        protected float tongueTimer;

        public bool Visible
        {
            get { return isVisible; }
        }

        /// <summary>
        /// Any speed above 0.2 counts as moving, which cameras and flashlight guards use to spot a
        /// hidden player.
        /// </summary>
        public bool IsMoving
        {
            get { return vel.Length() > 0.2; }
        }

        public Player(string name, ChameleonGame game, Vector2 position) : base(name, game, position)
        {
            width = 56;
            height = 150;

            isStealing = false;

            patternEffect = game.ContentManager.Load<Effect>("ChameleonEffect");
            direction = Direction.right;
        }

        public override void Draw(GameTime gameTime)
        {
            if (currentPattern != null && tex != null)
            {
                // The effect reads the pattern from texture slot 1.
                game.GraphicsDevice.Textures[1] = currentPattern;

                float texRatio = (float)tex.Width / tex.Height;
                // Example: a 100 by 200 sprite over a 50 by 50 pattern gives a texRatio of 0.5, a
                // scale of 4 and a PatternScale of (2, 4).
                float scale = (float)tex.Height / currentPattern.Height;

                patternEffect.Parameters["PatternScale"].SetValue(new Vector2(scale * texRatio, scale));

                patternEffect.Begin();
                patternEffect.CurrentTechnique.Passes[0].Begin();
                base.Draw(gameTime);
                patternEffect.CurrentTechnique.Passes[0].End();
                patternEffect.End();
            }
            else
            {
                base.Draw(gameTime);
            }
        }

        public void reset()
        {
            // Only the defeat animation is rewound.
            animationManager.Animations["cham_defeat"].reset();
        }

        override protected Color getDrawColor()
        {
            if (Visible)
                return Color.White;
            else
                return new Color(Color.White, 0.5f);
        }

        public override void loadAnimations()
        {
            animationManager.add(new Animation("cham_walk", Animation.RATE.constant, 8, 0.09f));
            animationManager.add(new Animation("cham_stand", Animation.RATE.constant, 1, 1));
            animationManager.add(new Animation("cham_jump", Animation.RATE.constant, 1, 1));
            // Three frames of 0.2, 0.2 and 5 seconds, with the last one held.
            animationManager.add(new Animation("cham_defeat", Animation.RATE.variable, 0.2f, 0.2f, 5));
            animationManager.Animations["cham_defeat"].shouldLoop = false;

            // Four frames: 0.2 s, then 0.05 s each.
            animationManager.add(new Animation("cham_tongue", Animation.RATE.variable, 0.2f, 0.05f, 0.05f, 0.05f));
            animationManager.Animations["cham_tongue"].shouldLoop = false;

            animationManager.loadFrames();
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Visibility defaults to true on every update, so hiding lasts only while the
            // condition below holds.
            isVisible = true;

            foreach (BackgroundArea bg in game.Backgrounds)
            {
                Rectangle bgRect = new Rectangle(bg.Bounds.X, bg.Bounds.Y - 10, bg.Bounds.Width, bg.Bounds.Height + 20);
                // The area is stretched 10 units above and below, so a player slightly past its
                // edges still counts; the pattern must be the very same texture instance as the
                // area's.
                if (bgRect.Contains(Rect) && currentPattern == bg.Texture)
                {
                    isVisible = false;
                    break;
                }
            }

            // Moving faster than 200 horizontally cancels the tongue and rewinds its animation in
            // the else branch.
            if (isStealing && Math.Abs(vel.X) <= 200f)
            {
                tongueTimer += gameTime.ElapsedGameTime.Milliseconds/1000.0f;

                if (tongueTimer >= tongueTime)
                {
                    tongueTimer = 0.0f;
                    isStealing = false;
                }

                // Set after base.Update, so the tongue frame replaces whatever texture the base
                // update chose.
                tex = animationManager.play(name + "_tongue", gameTime);
            }
            else
            {
                isStealing = false;

                tongueTimer = 0.0f;
                animationManager.Animations[name + "_tongue"].reset();
            }
        }

        public void stealWallpaper(BackgroundArea area)
        {
            isStealing = true;
            animationManager.Animations[name + "_tongue"].reset();

            // A plain area, or the pattern already worn, leaves currentPattern unchanged; the
            // tongue animation plays either way.
            if (!area.IsPlain && area.Texture != currentPattern)
            {
                currentPattern = area.plainify();
            }
        }

    }
}
