/*
 * A guard variant with a larger body, its own textures and a wider test for sight. Besides the
 * visibility check the base guard makes, it also spots a player who is moving. All patrol, chase
 * and detection logic comes from Guard.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Chameleon;

namespace Chameleon
{
    class FlashlightGuard : Guard
    {
        public FlashlightGuard(string name, ChameleonGame game, Vector2 position) : base(name, game, position)
        {
             width = 75;
             height = 155;
        }

        protected override bool canSeeTarget()
        {
            // A moving player is seen even when camouflaged.
            return base.canSeeTarget() || target.IsMoving;
        }

        public override void loadAnimations()
        {
            // Four walk frames at 0.09 s, with single-frame stand and jump.
            animationManager.add(new Animation("copper_walk", Animation.RATE.constant, 4, 0.09f));
            animationManager.add(new Animation("copper_stand", Animation.RATE.constant, 1, 1));
            animationManager.add(new Animation("copper_jump", Animation.RATE.constant, 1, 1));
            animationManager.loadFrames();
        }
    }
}
