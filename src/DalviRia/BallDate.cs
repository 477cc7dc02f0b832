/*
 * Data handed to a ball entity when it is shown: colour, type, the change, special, letter and
 * pill flags, an optional pair of colours, road index, model material, boss level and display
 * state. The full constructor works out the change and special flags from the type's integer
 * value, and the setters can later change any field on its own. Clone is a shallow copy, so a
 * clone and its source share the double-colour array and the material.
 */
using System;
using UnityEngine;


namespace DalviRia {

    /// <summary>
    /// Marked Serializable for .NET serialisation.
    /// </summary>
    [Serializable]
    public class BallDate : EntityData , ICloneable
    {
        //球的颜色
        private BallColor            mColor;
        //球的种类
        private BallType             mType;


        //改变颜色球
        private  bool                isChange;
        //特殊球
        private  bool                isSpecial;
        //字母球
        private  bool                isLetter;
        //药丸球
        private  bool                isPill;
        //双色球
        private BallColor[]          doubleColor;


        private int                  roadIndex;

        private Material             modelMaterial;
        private   int                bossLevel;
        

        private   bool               isDisplay;
        public BallColor             BallColor {
            get { return mColor; }
        }
        public BallType              BallType {
            get { return mType; }
        }
        public bool                  IsChange
        {
            get { return isChange; }
        }
        public bool                  IsSpecial
        { 
            get { return isSpecial; }
        }
        public bool                  IsLetter
        {
            get { return isLetter; }
        }
        public bool                  IsPill
        {
            get { return isPill; }
        }
        public BallColor[]           DoubleColor
        {
            get { return doubleColor; }
        }
        public int                   RoadIndex
        {
            get { return roadIndex; }
        }
        public Material              ModelMaterial
        {
            get { return modelMaterial; }

        }
        public int                  BossLevel
        {
            get { return bossLevel; }
        }
        public bool                 IsDisplay
        {
            get { return isDisplay; }
        }
        




        /// <summary>
        /// Leaves every field at its default: colour and type at enum value 0, road index 0, all
        /// flags false and doubleColor null.
        /// </summary>
        public BallDate(int          entityId)
            : base(entityId)
        {

        }
        public BallDate(int          entityId , BallType ballType , BallColor ballColor , int roadIndex = 0, bool isLetter = false, bool isPill = false)
            : base(entityId)
        {

            mType = ballType;
            mColor = ballColor;
            this.roadIndex = roadIndex;


            // The flags come from the type's integer value. A value from 1 to 3 sets isChange, and
            // a value from 4 to 6 sets isSpecial. For example, 2 gives change only, 5 gives
            // special only, and 0 or 7 gives neither.
            if((int)mType >= 1 && (int)mType <= 3)
            {
                isChange = true;
            }
            else
            {isChange = false;}
            if((int)mType >= 4 && (int)mType <= 6)
            {
                isSpecial = true;
            }
            else{isSpecial = false;}

            this.isLetter = isLetter;
            this.isPill = isPill;
        }

        public object Clone()
        {
            // MemberwiseClone copies references. If the array already exists, SetDoubleColor on a
            // clone writes into the same array as the source.
            return base.MemberwiseClone();
        }


        public void  SetChange(bool isChange)
        {
            this.isChange = isChange;
        }
        public void  SetSpecial(bool isSpecial){
            this.isSpecial = isSpecial;
        }
        public void  SetLetter(bool isLetter)
        {
            this.isLetter = isLetter;
        }
        public void  SetPill(bool isPill)
        {
            this.isPill = isPill;
        }

        public void SetModelMaterial(Material mat) {
            modelMaterial = mat;
        }
        /// <summary>
        /// Changes only the type. isChange and isSpecial are not worked out again, so they may no
        /// longer match the type's value.
        /// </summary>
        public void ChangeBallType( BallType ballType)
        {
            mType = ballType;
        }
        public void ChangeBallColor(BallColor ballColor)
        {

            mColor = ballColor;
        }
        public void SetDoubleColor(BallColor color1 , BallColor color2)
        {
            // The array is created on the first call and reused after that, so later calls
            // overwrite both slots in place.
            if(doubleColor == null)
            {
                doubleColor = new BallColor[2];
            }
            doubleColor[0] = color1;
            doubleColor[1] = color2;
        }
        
        public void SetRoadIndex(int index){
            roadIndex = index;
        }
        public void SetBossLevel(int level)
        {
            bossLevel = level;
        }
        public void SetDisplay(bool isDisplay = true)
        {
            this.isDisplay = isDisplay;
        }
        /// <summary>
        /// Clears the display flag and sets the boss level back to 0. All other fields are left as
        /// they are.
        /// </summary>
        public void Hide() {
            isDisplay = false;
            bossLevel = 0;
        }
        
    }
}
