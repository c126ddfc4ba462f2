/*
 * Runs an elevator whose door opens while the player is near it on its floor and closes otherwise.
 * It draws the elevator as interior, door and frame in separate calls. Update chooses the state
 * each frame, and the State setter turns that into the door animation's direction. drawDoor
 * advances the non-looping animation, so the door plays to fully open or fully closed and holds
 * there. findTarget looks up the paired elevator by name. loadAnimations must run before Update,
 * because the State setter looks up the door animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Chameleon
{
    public class Elevator : DrawableGameComponent
    {
        public enum ElevatorState { Opening, Closing }
        protected ElevatorState state;

        public string name, target;
        public Vector2 pos;
        protected Rectangle rect;
        public AnimationManager animManager;
        
        protected Texture2D frame;
        protected Texture2D door;
        protected Texture2D innard;

        protected ChameleonGame game;
        protected SpriteBatch spriteBatch;
        protected Player player;

        /// <summary>
        /// Width and height come from the field initializer, 200 by 180, and never change.
        /// </summary>
        public float Width { get { return width; } }
        public float Height { get { return height; } }

        public ElevatorState State
        {
            get { return state; }
            // Setting the state also sets the door animation's direction.
            set 
            { 
                state = value;
                animManager.Animations["elevator_open"].animateForward = value == ElevatorState.Opening;
            }
        }

        public Rectangle DoorRect
        {
            get
            {
                // A 90-wide strip centred on the elevator, for example X 155 to 245 for an
                // elevator at X 100.
                return new Rectangle(rect.X + rect.Width/2 - 45, rect.Y, 90, (int)height);
            }
        }

        protected float width = 200, height = 180;

        public Elevator(string name, ChameleonGame game, Vector2 pos) : base(game)
        {
            this.name = name;
            this.game = game;
            this.pos = pos;
            animManager = new AnimationManager(game);
            spriteBatch = game.SpriteBatch;
            player = game.player;

            rect = new Rectangle((int)pos.X, (int)pos.Y, (int)width, (int)height);

            frame = game.TextureManager.Get("frames/elevator_frame00");
            innard = game.TextureManager.Get("white");
        }

        public override void Update(GameTime gameTime)
        {
            // pos.Y plus or minus half the player's height must lie between the elevator top and
            // 20 below its bottom, and the player's X must be within 300 of the elevator's left
            // edge.
            if (player.pos.Y + player.Height / 2 <= pos.Y + height + 20 &&
                player.pos.Y - player.Height / 2 >= pos.Y &&
                Math.Abs(player.pos.X - pos.X) < 300
            )
            {
                State = ElevatorState.Opening;
            }
            else
            {
                State = ElevatorState.Closing;
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Searches linearly by name; if target is null or names no elevator, the elevator returns
        /// itself.
        /// </summary>
        public Elevator findTarget()
        {
            foreach (Elevator el in game.Elevators)
            {
                if (el.name.Equals(target))
                {
                    return el;
                }
            }

            return this;
        }

        public void drawInnards()
        {
            // Draws a 100 by 180 dark rectangle centred horizontally on the elevator and raised 80
            // above its centre line.
            spriteBatch.Draw(
                innard,
                new Rectangle(
                    (int)(pos.X + width / 2 - game.CameraOffset.X) - 50,
                    (int)(pos.Y + height / 2 - game.CameraOffset.Y) - 80,
                    100,
                    180
                ),
                new Color(65, 35, 25)
            );
        }

        public void drawDoor(GameTime gameTime)
        {
            // Drawing advances the animation, so the door only moves while it is being drawn.
            spriteBatch.Draw(
                animManager.play("elevator_open", gameTime), 
                pos - game.CameraOffset, 
                Color.White
            );
        }

        public void drawFrame()
        {
            spriteBatch.Draw(
                frame,
                pos - game.CameraOffset,
                Color.White
            );
        }

        public void loadAnimations()
        {
            // Six frames at 0.03 s each open the door in about 0.18 s; playing backwards from
            // frame 0, the door starts and holds closed.
            animManager.add(new Animation("elevator_open", Animation.RATE.constant, 6, 0.03f));
            animManager.Animations["elevator_open"].shouldLoop = false;
            animManager.Animations["elevator_open"].animateForward = false;
            // Loads frames/elevator_frame00, the same cached texture used for frame.
            animManager.add(new Animation("elevator_frame", Animation.RATE.constant, 1, 1));
            animManager.loadFrames();
        }
    }
}
