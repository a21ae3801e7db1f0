// The host: does Unity's part for the game. It builds the scene and runs the frame loop.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
