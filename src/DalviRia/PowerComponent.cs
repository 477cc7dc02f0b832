/*
 * Tracks play energy between 0 and 50, saving it through the settings component on every change
 * and sending "PowerChange" after each adjustment. On start it reloads the saved value and credits
 * the time since a saved timestamp. Update then adds 5 for every five minutes of play, and
 * entering a game needs at least 5.
 */
using DalviRia;
using GameFramework.Event;
using System;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class PowerComponent : GameFrameworkComponent
    {
        public const int PlayNeedPower = 5;
        public const int VideoPower = 5;
        public const int MaxPower = 50;
        float elapsedTime = 0;
        private int curPower;

        /// <summary>
        /// Each set writes the value to settings under PowerSum, so clamping in UpdatePower saves
        /// twice.
        /// </summary>
        public int CurPower
        {
            get
            {
               
                return curPower;
            }
            set
            {
                curPower = value;
                UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().SetInt(SettingKey.PowerSum, curPower);
            }
        }
    
        public void Start()
        {           
            curPower = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().GetInt(SettingKey.PowerSum);
            var powerTime = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().GetString(SettingKey.PowerTime);
            if (powerTime!=null&&powerTime!="0"&&powerTime!="")
            {
                DateTime dateTime = DateTime.Parse(powerTime);
                TimeSpan timeSpan = DateTime.Now.Subtract(dateTime);
                // Credits one power per elapsed minute, rounded down to a multiple of 5: 17
                // minutes adds 15, 4 minutes adds 0.
                UpdatePower((int)timeSpan.TotalMinutes/5*5);
                GameDate.PowerUpdateSum=(int)timeSpan.TotalMinutes / 5 * 5;
            }
            else
            {
                // Without a saved timestamp, adding MaxPower fills the pool to the cap.
                UpdatePower(MaxPower);
                GameDate.PowerUpdateSum = MaxPower;
            }
           
            
        }

     

        public void Update()
        {  
            elapsedTime += Time.deltaTime;
            // Counts frame time and restarts from zero past 300 seconds.
            if (elapsedTime>5*60)
            {
                elapsedTime = 0;
                UpdatePower(5);
            }
        }

        public void OnDestroy()
        {
           
        }

        public void UpdatePower(int power)
        {
            // Clamped after adding: 48 + 5 gives 53, then 50; negative results stop at 0.
            CurPower += power;     
            if (CurPower >= MaxPower)
            {
                CurPower = MaxPower;
            }
            if(CurPower<=0)
            {
                CurPower = 0;
            }
            GameEntry.SimpleEvent.SendMsg("PowerChange");
        }


        public bool IsCanEnterGame()
        {
            if(CurPower>=PlayNeedPower)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
