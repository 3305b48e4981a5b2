/*
 * Entry point that creates the test game, runs its loop and disposes it afterwards.
 */
namespace TestArea
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (TestArea game = new TestArea())
				game.Run();
		}
	}
}
