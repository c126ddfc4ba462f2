/*
 * A rectangle of level geometry that draws part of its texture at its position and pushes people
 * out of it along the axis of least overlap. testCollision works out the overlap and hands a
 * corrected position and contact side to Person.collide.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Chameleon.Physics
{
    public class GeomRect : Geometry
    {
        public Texture2D tex;
        public Rectangle rect;
        protected ChameleonGame game;
        protected SpriteBatch spriteBatch;

        public GeomRect(ChameleonGame game)
        {
            this.game = game;
            spriteBatch = game.SpriteBatch;
        }

        public GeomRect(ChameleonGame game, Rectangle rect) : this(game)
        {
            this.rect = rect;
        }

        public GeomRect(ChameleonGame game, int x, int y, int w, int h) : this(game)
        {
            rect = new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// Draws the top-left region of tex that matches the rect size, so the texture is cropped
        /// rather than scaled; with no texture, nothing is drawn.
        /// </summary>
        public override void draw(Vector2 cameraOffset)
        {
            if (tex == null)
                return;


            Vector2 position = new Vector2(rect.X - cameraOffset.X, rect.Y - cameraOffset.Y);
            
            spriteBatch.Draw(tex, position, new Rectangle(0, 0, rect.Width, rect.Height), Color.White);
        }

        public override bool testCollision(Person p)
        {
            if (p.Intersects(rect))
            {
                // Treats p.Position as the person's centre and measures it against the rectangle's
                // centre.
                float dx = rect.Center.X - p.Position.X;
                float dy = rect.Center.Y - p.Position.Y;

                float combinedHalfWidths = (rect.Width + p.Width) / 2.0f;
                // Example: with a rect centre at X 100 and width 40, and a person at X 125 with
                // width 20, dx is -25 and the combined half-width is 30, so xOverlap is 5 and the
                // person is pushed 5 to the right, to X 130. With dx 0, Math.Sign gives 0 and
                // xOverlap is 0.
                float xOverlap = dx - Math.Sign(dx) * combinedHalfWidths;

                float combinedHalfHeights = (rect.Height + p.Height) / 2.0f;
                float yOverlap = dy - Math.Sign(dy) * combinedHalfHeights;

                Vector2 offset = p.Position;
                // The smaller overlap picks the axis; ties go vertical.
                if (Math.Abs(xOverlap) < Math.Abs(yOverlap))
                {
                    offset.X += xOverlap;
                    p.collide(this, (dx > 0) ? Person.CollisionDirection.Left : Person.CollisionDirection.Right, offset);
                }
                else
                {
                    // The vertical case passes the position unchanged and leaves the adjustment to
                    // collide.
                    p.collide(this, (dy > 0) ? Person.CollisionDirection.Up : Person.CollisionDirection.Down, offset);
                }

                return true;
            }

            return false;
        }
    }
}
