/*
 * String constants for tags, used where code compares tags by exact, case-sensitive text.
 */
namespace DalviRia
{
	public class Tag
	{
		public const string Model				="Model";
		public const string ReboundArea			="ReboundArea";
		public const string Battery 			="Battery";
		public const string Mask 				="Mask";
		public const string Coin				="Coin";
	}
}
