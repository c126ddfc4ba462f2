/*
 * Loads textures through the content manager once per name and hands out the cached instance on
 * later requests, so all users of a name share one texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Chameleon
{
    public class TextureManager
    {
        protected Dictionary<string, Texture2D> textureDictionary;
        protected ContentManager contentManager;

        public TextureManager(ContentManager cm)
        {
            textureDictionary = new Dictionary<string, Texture2D>();
            contentManager = cm;
        }

        public Texture2D Get(string textureName)
        {
            if (textureDictionary.ContainsKey(textureName))
                return textureDictionary[textureName];

            // If loading throws, nothing is cached and the exception reaches the caller.
            Texture2D tex = contentManager.Load<Texture2D>(textureName);
            textureDictionary.Add(textureName, tex);

            return tex;
        }
    }
}
