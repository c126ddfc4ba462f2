// Stands in for XNA 3.1's SpriteBlendMode, SaveStateMode, SpriteBatch.Begin overloads and Effect/EffectPass Begin/End.
namespace Microsoft.Xna.Framework.Graphics
{
    internal enum SpriteBlendMode { None, AlphaBlend, Additive }
    internal enum SaveStateMode { None, SaveState }

    internal static class Xna31Graphics
    {
        static SpriteBatch batch;
        static SpriteSortMode sort;
        static BlendState blend;

        public static void Begin(this SpriteBatch sb, SpriteBlendMode mode) => sb.Begin(mode, SpriteSortMode.Deferred, SaveStateMode.None);

        // XNA 3.1 blends straight alpha and the game tiles with Wrap addressing; MonoGame never saves state.
        public static void Begin(this SpriteBatch sb, SpriteBlendMode mode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            batch = sb;
            sort = sortMode;
            blend = mode == SpriteBlendMode.None ? BlendState.Opaque : mode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
            sb.Begin(sortMode, blend, SamplerState.LinearWrap);
        }

        // A custom pixel shader reaches sprites only in an Immediate batch, so the open batch is reopened as one.
        public static void Begin(this Effect effect) => Reopen(SpriteSortMode.Immediate);

        public static void End(this Effect effect) => Reopen(sort);

        static void Reopen(SpriteSortMode mode)
        {
            batch.End();
            batch.Begin(mode, blend, SamplerState.LinearWrap);
        }

        // Apply() writes the effect's unset texture parameters into the device's slots; the game's own textures are kept.
        public static void Begin(this EffectPass pass)
        {
            var textures = batch.GraphicsDevice.Textures;
            var saved = new Texture[8];
            for (int i = 0; i < saved.Length; i++) saved[i] = textures[i];
            pass.Apply();
            for (int i = 0; i < saved.Length; i++) if (textures[i] == null) textures[i] = saved[i];
        }

        public static void End(this EffectPass pass) { }
    }
}
