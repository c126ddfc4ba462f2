/*
 * A level exit that acts as a solid wall until every painting has been taken; after that, touching
 * it wins the game. It reuses GeomRect's collision for the blocking case and draws an overlay
 * texture over its rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Chameleon;

namespace Chameleon.Physics
{
    class ExitDoor : GeomRect
    {
        protected Texture2D doorOverlayTex;
        /// <summary>
        /// The 20 by 200 rectangle is centred on pos.X and starts 80 above pos.Y.
        /// </summary>
        public ExitDoor(ChameleonGame game, Vector2 pos, Texture2D overlayTex) :
            base(game, (int)pos.X - 10, (int)pos.Y - 80, 20, 200)
        {
            doorOverlayTex = overlayTex;
        }

        public override bool testCollision(Person p)
        {
            if (p.Intersects(rect))
            {
                if (game.allPaintingsTaken())
                {
                    // Returns false after winning, so the door does not push the person back.
                    game.win();
                }
                else
                {
                    return base.testCollision(p);
                }
            }

            return false;
        }

        public override void draw(Vector2 cameraOffset)
        {
            // base.draw renders nothing unless the inherited tex has been set; the overlay is
            // stretched to fill the door rectangle.
            base.draw(cameraOffset);

            Rectangle overlayRect = rect;
            overlayRect.Offset(-(int)cameraOffset.X, -(int)cameraOffset.Y);

            game.SpriteBatch.Draw(
                doorOverlayTex,
                overlayRect,
                Color.White
            );
        }
    }
}
