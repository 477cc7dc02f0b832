/*
 * Plain string payload for a reward form: reward name, prop type name and count.
 */
namespace DalviRia
{
    public class GetRewardData : UIBaseData
    {
        public string RewardName = "";
        public string PropTypeName = "";
        public string RewardNum = "";
    }
}
