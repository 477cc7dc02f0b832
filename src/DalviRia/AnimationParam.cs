/*
 * Declares AnimationParam, a class that has no members.
 */
namespace DalviRia
{
	public class AnimationParam
	{
	}
}
