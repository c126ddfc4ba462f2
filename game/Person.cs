/*
 * Base for the game's moving characters, run as drawable game components that share the game's
 * SpriteBatch and camera offset. Each Update moves the position by velocity over elapsed seconds,
 * sets the state to air, lets every piece of world geometry test against the character, adds
 * gravity if nothing grounded it, and picks a walk, stand or jump animation by name suffix.
 * collide and hitGround are the public hooks that change velocity and state on contact. The move,
 * stop, jump and patrol methods change velocity and facing, and the next Update applies them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Chameleon
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public abstract class Person : Microsoft.Xna.Framework.DrawableGameComponent
    {
        //consts
        public enum PSTATE { ground, air };
        /// <summary>
        /// Up is handled as landing on something, Down as hitting something above; Left and Right
        /// are side contacts.
        /// </summary>
        public enum CollisionDirection { Up, Down, Left, Right };
        public enum Direction { left, right };

        /// <summary>
        /// Added to the horizontal speed once per call, so a ground character holding a direction
        /// gains 10 pixels per second each frame until maxSpeed.
        /// </summary>
        protected const float accelRateGround = 10f;
        protected const float accelRateAir = 5f;
        /// <summary>
        /// Added to the downward speed on each Update spent in the air; at 60 updates a second this
        /// is about 600 pixels per second squared.
        /// </summary>
        protected const float fallRate = 10f;

        //fields
        public string name;

        public SpriteBatch spriteBatch;

        public AnimationManager animationManager;

        /// <summary>
        /// Centre of the character in world pixels; Rect and Draw both centre on it.
        /// </summary>
        public Vector2 pos;
        /// <summary>
        /// Pixels per second; Update scales it by elapsed seconds.
        /// </summary>
        protected Vector2 vel;
        public float maxSpeed = 300;
        protected float jumpPower = 400;
        protected float width = 80;
        protected float height = 150;

        public Texture2D tex;

        public ChameleonGame game;

        protected PSTATE state;
        protected Direction direction;
        public float patrolRadius = 100;
        public Vector2 patrolPoint;

        public PSTATE State { get { return state; } }
        public Vector2 Velocity { get { return vel; } }
        public Vector2 Position { get { return pos; } set { pos = value; } }
        public float Width { get { return width; } }
        public float Height { get { return height; } }
        public Direction FacingDirection { get { return direction; } }

        /// <summary>
        /// Centred on pos: at (100,200) with width 80 and height 150 the rectangle is
        /// (60,125,80,150).
        /// </summary>
        public Rectangle Rect { get { return new Rectangle((int)(pos.X - width / 2), (int)(pos.Y - height / 2), (int)width, (int)height); } }

        //methods
        public abstract void loadAnimations();

        //constructor
        public Person(string name, Game game)
            : base(game)
        {
            this.name = name;

            this.game = (ChameleonGame)game;
            // The game's SpriteBatch must already exist when a Person is built, so it can be
            // copied here.
            spriteBatch = this.game.SpriteBatch;

            animationManager = new AnimationManager(this.game);

            // New characters start in the air, so they fall until something grounds them.
            state = PSTATE.air;
        }

        public Person(string name, Game game, Vector2 position)
            : this(name, game)
        {
            Position = position;
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;
            // dt is in seconds: a velocity of 300 over a 16 ms frame moves 4.8 pixels.
            pos += vel * dt;

            // Reset before the geometry tests, so the character stays grounded only if a contact
            // during those tests sets ground again, as hitGround does.
            state = PSTATE.air;
            foreach (Physics.Geometry geom in game.WorldGeometry)
            {
                geom.testCollision(this);
            }

            if (state == PSTATE.air)
            {
                // Gravity is skipped on a grounded frame, where hitGround has already zeroed the
                // vertical speed.
                vel.Y += fallRate;
            }

            //animation
            switch (state)
            {
                case PSTATE.ground:
                    // The check uses the full velocity, so vertical motion alone would also select
                    // the walk animation.
                    if (vel.Length() > 0.1)
                    {
                        tex = animationManager.play(name + "_walk", gameTime);
                    }
                    else
                    {
                        tex = animationManager.play(name + "_stand", gameTime);
                    }
                    break;
                case PSTATE.air:
                    tex = animationManager.play(name + "_jump", gameTime);
                    break;
            }
        }

        /// <summary>
        /// Position always snaps to newPosition. On a side contact moving into the obstacle,
        /// horizontal speed reverses at half size, so 200 becomes -100; moving away leaves it
        /// unchanged.
        /// </summary>
        public void collide(Physics.Geometry geom, CollisionDirection direction, Vector2 newPosition)
        {
            if (direction == CollisionDirection.Up)
            {
                hitGround();
            }
            else if ((direction == CollisionDirection.Left && vel.X > 0) || (direction == CollisionDirection.Right && vel.X < 0))
            {
                vel.X *= -0.5f;
            }
            else if (direction == CollisionDirection.Down)
            {
                vel.Y = 0;
            }
            Position = newPosition;
        }

        public void hitGround()
        {
            vel.Y = 0;
            state = PSTATE.ground;
        }

        public bool Intersects(Rectangle other)
        {
            return Rect.Intersects(other);
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn until an animation or level has set a texture.
            if (tex == null)
                return;

            //draw sprite per direction
            switch (direction)
            {
                case Direction.left:
                    // The sprite is centred on pos in screen space by subtracting the camera
                    // offset and half the texture size. The caller must have begun the shared
                    // SpriteBatch.
                    spriteBatch.Draw(
                        tex, new Rectangle(
                            (int)(pos.X - game.CameraOffset.X - tex.Width/2),
                            (int)(pos.Y - game.CameraOffset.Y - tex.Height/2),
                            tex.Width,
                            tex.Height),
                        null,
                        getDrawColor(),
                        0,
                        new Vector2(0, 0),
                        SpriteEffects.FlipHorizontally,
                        0);
                    break;
                case Direction.right:
                    spriteBatch.Draw(
                        tex, new Rectangle(
                            (int)(pos.X - game.CameraOffset.X - tex.Width/2),
                            (int)(pos.Y - game.CameraOffset.Y - tex.Height/2),
                            tex.Width,
                            tex.Height),
                        null,
                        getDrawColor(),
                        0,
                        new Vector2(0, 0),
                        SpriteEffects.None,
                        0);
                    break;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Subclasses can override this to tint the sprite; the base draws it untinted.
        /// </summary>
        protected virtual Color getDrawColor()
        {
            return Color.White;
        }

        /// <summary>
        /// Facing changes even when the speed is already at the limit, which drives the sprite flip
        /// and the camera's look-ahead.
        /// </summary>
        public void moveLeft()
        {
            switch (state)
            {
                case PSTATE.ground:
                    vel.X -= accelRateGround;
                    break;
                case PSTATE.air:
                    vel.X -= accelRateAir;
                    break;
            }
            checkMaxVelocity();
            direction = Direction.left;
        }

        public void moveRight()
        {
            switch (state)
            {
                case PSTATE.ground:
                    vel.X += accelRateGround;
                    break;
                case PSTATE.air:
                    vel.X += accelRateAir;
                    break;
            }
            checkMaxVelocity();
            direction = Direction.right;
        }

        /// <summary>
        /// Clamps speed while keeping its sign: 310 becomes 300 and -305 becomes -300 with the
        /// default maxSpeed.
        /// </summary>
        public void checkMaxVelocity()
        {
            int sign = Math.Sign(vel.X);
            if (Math.Abs(vel.X) > maxSpeed)
            {
                vel.X = maxSpeed * sign;
            }
        }

        /// <summary>
        /// Halves horizontal speed each call on the ground, e.g. 300, 150, 75; in the air momentum
        /// is kept.
        /// </summary>
        public void decelerate()
        {
            if (state == PSTATE.ground)
            {
                vel.X *= 0.5f;
            }
        }

        public void stop()
        {
            if (state == PSTATE.ground)
            {
                vel.X = 0;
            }
        }

        /// <summary>
        /// Gives an upward speed of 400 only from the ground; the next Update moves the character
        /// off the surface and gravity slows it down.
        /// </summary>
        public void jump()
        {
            if (state == PSTATE.ground)
            {
                vel.Y -= jumpPower;
            }
        }

        /// <summary>
        /// Walks toward one edge of patrolPoint.X ± patrolRadius. At the edge it zeroes velocity if
        /// grounded and turns around, so each call either accelerates or reverses.
        /// </summary>
        public void patrolRoutine()
        {
            switch (direction)
            {
                case Direction.left:
                    if (pos.X > patrolPoint.X - patrolRadius)
                    {
                        moveLeft();
                    }
                    else
                    {
                        if (state == PSTATE.ground)
                        {
                            vel *= 0;
                        }
                        direction = Direction.right;
                    }
                    break;
                case Direction.right:
                    if (pos.X < patrolPoint.X + patrolRadius)
                    {
                        moveRight();
                    }
                    else
                    {
                        if (state == PSTATE.ground)
                        {
                            vel *= 0;
                        }
                        direction = Direction.left;
                    }
                    break;
            }
        }
    }
}
