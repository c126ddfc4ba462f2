/*
 * Drives an enemy that patrols back and forth and switches to chasing once it detects the player
 * in front of it on its level. It returns to patrol when the player gets out of range, leaves the
 * level or hides. Update first runs the base Person update, then the current routine sets the
 * speed cap and movement, then detectTarget updates the routine and the detected flag. Touching
 * the player while detected ends the game. canSeeTarget is the overridable sight test used
 * throughout detection.
 */
using Microsoft.Xna.Framework;

namespace Chameleon
{
    public class Guard : Person
    {
        public enum ROUTINE { idle, patrol, chase }

        public ROUTINE AI, defaultAI;
        public Vector2 patrolPoint;
        public float patrolRadius = 100;
        public float patrolSpeed = 100;
        public float chaseSpeed = 320;
        public float detectRange = 500;
        /// <summary>
        /// Taken from the game's player at construction; chase can replace it.
        /// </summary>
        protected Player target;

        /// <summary>
        /// Set on first detection so the jump happens once per chase; a touch counts as a loss only
        /// while it is set.
        /// </summary>
        bool targetDetected;

        public Guard(string name, Game game, Vector2 position) : base(name, game, position)
        {
            direction = Direction.left;
            AI = ROUTINE.patrol;
            // Only the X coordinate is read by patrolRoutine.
            patrolPoint = new Vector2(position.X, 0);
            target = this.game.player;
            jumpPower = 200;
            targetDetected = false;

            height = 112;
            width = 62;
        }

        public override void loadAnimations()
        {
            animationManager.add(new Animation("popo_walk", Animation.RATE.constant, 6, 0.09f));
            animationManager.add(new Animation("popo_stand", Animation.RATE.constant, 1, 1));
            animationManager.add(new Animation("popo_jump", Animation.RATE.constant, 1, 1));
            animationManager.loadFrames();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            switch (AI)
            {
                case ROUTINE.patrol:
                    maxSpeed = patrolSpeed;
                    patrolRoutine();
                    break;
                case ROUTINE.chase:
                    maxSpeed = chaseSpeed;
                    chaseRoutine();
                    break;
                case ROUTINE.idle:
                    break;
            }

            detectTarget();

            if (targetDetected && target.Intersects(Rect))
            {
                game.lose();
            }
        }

        /// <summary>
        /// The level band is the 200 units above pos.Y + Height: with a guard at Y 100 and height
        /// 112, the target's pos.Y + Height/2 must fall between 12 and 212. Inside the band and
        /// facing the target, a visible target within detectRange starts a chase, an unseen one
        /// ends it, and a seen but distant one leaves the routine unchanged. Otherwise the chase
        /// ends when the target leaves the band or exceeds detectRange, or 1.5 times that (750 by
        /// default) while it can still be seen.
        /// </summary>
        public void detectTarget()
        {
            // When the target shares the guard's X, it counts as being to the right.
            Direction detectDirection = Direction.right;

            // determine if the target is on the side that this guard is looking
            if (target.pos.X < pos.X)
            {
                detectDirection = Direction.left;
            }
            else if (target.pos.X > pos.X)
            {
                detectDirection = Direction.right;
            }

            // check if the target is directly on the same level as the guard
            if (target.pos.Y + target.Height / 2 <= pos.Y + Height &&
                target.pos.Y + target.Height / 2 >= pos.Y + Height - 200 &&
                direction == detectDirection
            )
            {
                // check if the target is close enough to be detected
                if (Vector2.Distance(target.pos, pos) < detectRange && canSeeTarget())
                {
                    if (!targetDetected)
                    {
                        targetDetected = true;
                        jump();
                    }
                    AI = ROUTINE.chase;
                }
                // a target that hides in front of the guard is lost
                else if (!canSeeTarget())
                {
                    // This also ends a chase when the hidden target is within range.
                    targetDetected = false;
                    AI = ROUTINE.patrol;
                }
            }
            // check if guard can quit chasing
            else if (Vector2.Distance(target.pos, pos) > 
                    (canSeeTarget() ? detectRange*1.5f : detectRange) || 
                    target.pos.Y + target.Height/2 > pos.Y + Height ||
                    target.pos.Y + target.Height / 2 < pos.Y + Height - 200)
            {
                // Facing away from a target that is in band and in range changes nothing, so an
                // ongoing chase continues.
                targetDetected = false;
                AI = ROUTINE.patrol;
            }
        }

        protected virtual bool canSeeTarget()
        {
            return target.Visible;
        }

        public void patrol(Vector2 center, float radius)
        {
            AI = ROUTINE.patrol;
            patrolPoint = center;
            patrolRadius = radius;
        }

        public void chase(Person p)
        {
            AI = ROUTINE.chase;
            // Throws InvalidCastException if p is not a Player.
            target = (Player)p;
        }

        private void patrolRoutine()
        {
            // Walks out to patrolRadius on either side of patrolPoint.X and turns at each end, for
            // example between 0 and 200 for a centre of 100 and a radius of 100.
            switch (direction)
            {
                case Direction.left:
                    if (pos.X > patrolPoint.X - patrolRadius)
                    {
                        moveLeft();
                    }
                    else
                    {
                        // only stop if he's on the ground
                        if (state == PSTATE.ground)
                            vel *= 0;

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
                        // only stop if he's on the ground
                        if (state == PSTATE.ground)
                            vel *= 0;

                        direction = Direction.left;
                    }
                    break;
            }
        }

        private void chaseRoutine()
        {
            if (target != null)
            {
                // A target at the same X leaves the guard with no move call this update.
                if (target.pos.X < pos.X)
                {
                    moveLeft();
                }
                else if (target.pos.X > pos.X)
                {
                    moveRight();
                }
            }
        }
    }
}
