namespace Chameleon
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (ChameleonGame game = new ChameleonGame())
            {
                game.Run();
            }
        }
    }
#endif
}
