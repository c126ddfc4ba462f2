/*
 * Base for level geometry: each kind tests collision against a Person and draws itself shifted by
 * the camera offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Chameleon.Physics
{
    public abstract class Geometry
    {
        public abstract bool testCollision(Person p);
        public abstract void draw(Vector2 cameraOffset);
    }
}
