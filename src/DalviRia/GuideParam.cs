/*
 * Plain data holder pairing a guide type with a time flag.
 */
using UnityEngine;

namespace DalviRia
{
    public class GuideParam
    {
        public GuideType guideType;
        public int timeFlag;
    }
}
