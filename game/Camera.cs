/*
 * Runs a security camera that sweeps a 200-wide detection zone between three positions in step
 * with its animation, and ends the game when the player is caught inside the zone. Update picks
 * the body texture, moves the zone from the current frame and checks the player. Draw renders the
 * field-of-view cone and the zone while the camera is on, and drawBody draws the camera itself.
 * loadAnimations must run before Update or Draw, which look the animations up by name, and
 * changeRate and startFrame must be set before it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Chameleon.Physics;

namespace Chameleon
{
    public class Camera : DrawableGameComponent
    {
        public string name;
        public bool on;
        public AnimationManager animManager;
        public Vector2 pos;
        protected float width = 200f;
        public int startFrame;
        
        /// <summary>
        /// Holds the sweep position with frame 3 folded to 1, and doubles as the off-texture index,
        /// so a switched-off camera freezes where it stopped.
        /// </summary>
        protected int currentFrame;
        protected Rectangle detectionRect;

        protected ChameleonGame game;
        protected SpriteBatch spriteBatch;
        protected Texture2D tex, fieldOfViewTex;

        public float changeRate = 1.0f;

        public Camera(ChameleonGame game, Vector2 pos) : base(game)
        {
            this.pos = pos;
            // Starts one zone width further left than frame 0 would place it; the first Update
            // repositions it.
            detectionRect = new Rectangle((int)(pos.X - width/2 - width), (int)pos.Y + 20, (int)width, 180);
            this.game = game;
            this.spriteBatch = this.game.SpriteBatch;
            on = true;
            startFrame = 1;
            animManager = new AnimationManager(this.game);
            fieldOfViewTex = game.TextureManager.Get("camera_fov");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (on)
            {
                tex = animManager.play("cam_on", gameTime);
                currentFrame = animManager.Animations["cam_on"].currentFrame;
                // The four animation frames give a left, centre, right, centre sweep.
                if (currentFrame == 3)
                    currentFrame = 1;
                // Frame 0 puts the zone at pos.X - 270, frame 1 at pos.X - 70 and frame 2 at pos.X
                // + 130.
                detectionRect.X = (int)(pos.X - 270 + width * currentFrame);
            }
            else
            {
                tex = animManager.Animations["cam_off"].frames[currentFrame];
            }

            // A switched-off camera still tests the zone but never triggers a loss; a hidden
            // player is caught only while moving.
            if (detectionRect.Intersects(game.player.Rect))
            {
                if (game.player.Visible || game.player.IsMoving)
                {
                    if (on)
                    {
                        game.lose();
                    }
                }
            }
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (on)
            {                
                // draw the fov
                float rot = 0.0f;
                // Uses the raw frame, so frame 3 matches no case and keeps the centred rotation of
                // 0.
                switch (animManager.Animations["cam_on"].currentFrame)
                {
                    case 0: rot = 0.7f; break;
                    case 1: rot = 0.0f; break;
                    case 2: rot = -0.7f; break;
                }

                spriteBatch.Draw(
                    fieldOfViewTex,
                    pos + new Vector2(30, 0) - game.CameraOffset,
                    new Rectangle(0, 0, fieldOfViewTex.Width, fieldOfViewTex.Height),
                    Color.White,
                    rot,
                    new Vector2(128, 20),
                    1.0f,
                    SpriteEffects.None,
                    0
                );

                // draw the detectionRect
                spriteBatch.Draw(
                    game.WhiteTex,
                    new Rectangle(
                        detectionRect.X - (int)game.CameraOffset.X,
                        detectionRect.Y - (int)game.CameraOffset.Y,
                        detectionRect.Width, detectionRect.Height),
                    new Color(50, 0, 0, 50)
                );
            }

            base.Draw(gameTime);
        }

        public void drawBody()
        {
            // There is nothing to draw until the first Update has set a texture.
            if (tex == null)
                return;

            spriteBatch.Draw(
                tex,
                new Rectangle((int)(pos.X - game.CameraOffset.X), (int)(pos.Y - game.CameraOffset.Y), 50, 50),
                Color.White
            );
        }

        public void flip()
        {
            if (on)
                on = false;
            else
                on = true;
        }

        public void loadAnimations()
        {
            animManager.add(new Animation("cam_on", Animation.RATE.constant, 4, changeRate));
            // Setting currentFrame directly starts the sweep at startFrame instead of 0.
            animManager.Animations["cam_on"].currentFrame = startFrame;

            animManager.add(new Animation("cam_off", Animation.RATE.constant, 4, changeRate));
            animManager.Animations["cam_off"].currentFrame = startFrame;

            animManager.loadFrames();
        }
    }
}
