namespace AngryPig
{
#if WINDOWS || XBOX
    static class Program
    {
        /// 
        /// The main entry point for the application.
        /// 
        static void Main(string[] args)
        {
            using (AngryPigGame game = new AngryPigGame())
            {
                game.Run();
            }
        }
    }
#endif
}
