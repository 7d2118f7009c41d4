namespace Pnt
{
	// A point in map pixels (the route search returns one; a negative x marks a replaced route).
	public class Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
