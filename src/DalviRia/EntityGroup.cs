/*
 * String constants for entity group names: six ball colours, plus groups for fireballs, the
 * battery, effects, frequent effects, cubes and rewards. Matching is case-sensitive, so "FireBall"
 * and "FrequentEffect" must keep their capitals.
 */
namespace DalviRia
{
	public class EntityGroup
	{
		public const string Red				="red";
		public const string Yellow			="yellow";
		public const string Green			="green";
		public const string Blue			="blue";
		public const string Purple			="purple";
		public const string White 			="white";
		public const string FireBall		="FireBall";
		public const string Battery			="battery";
		public const string Effect			="effect";
		public const string FrequentEffect	="FrequentEffect";
		public const string Cube			="cube";
		public const string Reward			="reward";
		
	}
}
