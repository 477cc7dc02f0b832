/*
 * Tracks play through processes, which are rows of DRBigLevelInfo, and through the levels inside
 * each process. It saves the chapter, the furthest process reached and the game-passed flag
 * through settings. PassLevel advances the current level and rolls over to PassProcess once it
 * goes beyond the process's LevelLength. PassProcess updates score, talents, the user title and
 * chapter. The three data tables are fetched on first use and cached. A level's row id is the
 * process times a chapter-dependent multiplier, plus the level.
 */
using GameFramework;
using GameFramework.DataTable;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class LevelComponent : GameFrameworkComponent
    {
        [SerializeField]
        private int chapter = 0;
        [SerializeField]
        private int curLevel;
        [SerializeField]
        private int endlessLevel;

        [SerializeField]
        private int curProcess = 0;
        [SerializeField]
        private int process = 0;

        private bool isPass = false;

        private IDataTable<DREndlessInfo> endLessInfo;

        private IDataTable<DRBigLevelInfo> bigLevelInfo;

        private IDataTable<DRLevelInfo> levelInfo;

        /// <summary>
        /// 大章
        /// </summary>
        public int Chapter
        {
            get
            {
                return chapter;
            }
            set
            {
                chapter = value;
                GameEntry.Setting.SetInt(SettingKey.Chapter, chapter);
            }
        }

        /// <summary>
        /// 当前关卡
        /// </summary>
        public int CurLevel
        {
            get
            {
                return curLevel;
            }
            set
            {
                curLevel = value;
            }
        }

        /// <summary>
        /// 无尽关卡
        /// </summary>
        public int EndlessLevel
        {
            get
            {
                return endlessLevel;
            }
        }

        /// <summary>
        /// 当前进程
        /// </summary>
        public int CurProcess
        {
            get
            {
                return curProcess;
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public int Process
        {
            get
            {
                return process;
            }
            set
            {
                process = value;
                GameEntry.Setting.SetInt(SettingKey.Process, process);
            }
        }

        /// <summary>
        /// 游戏是否通关
        /// </summary>
        public bool IsPass
        {
            get
            {
                return isPass;
            }
            set
            {
                isPass = value;
                GameEntry.Setting.SetBool(SettingKey.PassGame, isPass);
            }
        }

        public IDataTable<DREndlessInfo> EndLessInfo
        {
            get
            {
                // While the table is missing, GetDataTable's result stays null and the fetch is
                // tried again on every access. Once found, the table is cached.
                if (endLessInfo == null)
                {
                    endLessInfo = GameEntry.DataTable.GetDataTable<DREndlessInfo>();
                }
                return endLessInfo;
            }
        }

        public DREndlessInfo GetEndLessInfo(int id)
        {
            return EndLessInfo.GetDataRow(id);
        }

        public IDataTable<DRBigLevelInfo> DRBigLevelInfo
        {
            get
            {
                if (bigLevelInfo == null)
                {
                    bigLevelInfo = GameEntry.DataTable.GetDataTable<DRBigLevelInfo>();
                }
                return bigLevelInfo;
            }
        }

        public IDataTable<DRLevelInfo> LevelInfo
        {
            get
            {
                if (levelInfo == null)
                {
                    levelInfo = GameEntry.DataTable.GetDataTable<DRLevelInfo>();
                }
                return levelInfo;
            }
        }

        public void Start()
        {
            int savedProcess = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().GetInt(SettingKey.Process);
            // A missing or non-positive saved value becomes 1 in memory. It is not written back.
            this.process = savedProcess > 0 ? savedProcess : 1;
            isPass = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().GetBool(SettingKey.PassGame);
            if (Process == 0)
            {
                Process = 1;
            }
            chapter = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>().GetInt(SettingKey.Chapter);
            // A chapter of 0 becomes 1. ChapterLevel also maps unknown chapters to 100.
            if (chapter == 0)
            {
                chapter = 1;
            }
        }

        public void OnDestroy()
        {
          
        }

        public void SetPass(bool pass)
        {
            IsPass = pass;
        }

        /// <summary>
        /// 通关当前关卡
        /// </summary>
        public bool PassLevel()
        {
            // With a LevelLength of 10: from level 10 the level becomes 11, PassProcess runs and
            // the method returns true. From level 5 it becomes 6 and returns false.
            curLevel++;
            if (curLevel > this.GetLevelSum(curProcess))
            {
                PassProcess();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 当前进程通关了，开启下个进程
        /// </summary>
        public void PassProcess()
        {
            //修改排行榜数据
            GameEntry.Score.HightestScoreChange(curProcess);

            curProcess++;
            curLevel = 1;
            //判断是否解锁天赋
            if (curProcess <= 3)
            {
                // Fires only when the newly entered process number is 3 or less.
                GameEntry.Talent.UnLockTalent(curProcess);
            }

            // With 5 processes in the table, finishing process 5 makes curProcess 6. Process is
            // saved as 6 and the chapter advances, which is also persisted.
            if (curProcess > GetTotalProcess())
            {
                //从头开始
                Process = this.curProcess;
                Debug.Log("当前关卡:" + Process);
                Chapter += 1;
            }
            else
            {
                
                // Finishing process 2 with Process at 2 marks a new process and saves 3. Replaying
                // process 1 while Process is 4 changes nothing here.
                if(curProcess >= Process)
                {
                    //通过了新关卡
                    GameDate.IsThroughNewProcess = true;
                    Process = this.curProcess;
                }
                // 进程未达到最后过程
                GameEntry.UserInfo.SetUserTitle(Process - 1);
            }
        }

        /// <summary>
        /// 获取当前章节关卡总和
        /// </summary>
        /// <returns></returns>
        public int GetLevelSum(int process)
        {
            return DRBigLevelInfo.GetDataRow(process).LevelLength;
        }

        public int GetCurrProcessLevelSum()
        {
            return DRBigLevelInfo.GetDataRow(curProcess).LevelLength;
        }

        public int GetTotalProcess()
        {
            // The row count. PassProcess treats it as the highest process number.
            return DRBigLevelInfo.Count;
        }

        public DRBigLevelInfo GetProcessInfo(int id)
        {
            return DRBigLevelInfo.GetDataRow(id);
        }

        public void SetCurrProcess(int value)
        {
            curProcess = value;
            // Keeps the current level unless the GameDate.TestReSetLevel switch is on, in which
            // case it restarts at 1.
            ResertLevel();
        }

        public void SetEndlessLevel(int value)
        { 
            endlessLevel = value;
        }

        public void ResertLevel()
        {
            if (GameDate.TestReSetLevel)
            {
                curLevel = 1;
            }
        }

        /// <summary>
        /// 获取关卡信息(默认单章)
        /// </summary>
        /// <param name="process">进度</param>
        /// <param name="level">关卡</param>
        /// <returns></returns>
        public DRLevelInfo GetLevelInfo(int process, int level)
        {
            // Process 3, level 7 gives row 307 in chapter 1, 3007 in chapter 2 and 30007 in
            // chapter 3.
            return LevelInfo.GetDataRow(process * this.ChapterLevel() + level);
        }

        /// <summary>
        /// 获取当前关卡信息
        /// </summary>
        /// <returns></returns>
        public DRLevelInfo GetCurrLevelInfo()
        {
            int id = curProcess * this.ChapterLevel() + curLevel;
            return LevelInfo.GetDataRow(id);
        }

        /// <summary>
        /// 关卡化为id(过程+关卡) (章节默认为一章）
        /// </summary>
        /// <param name="id">关卡</param>
        /// <returns></returns>
        public int GetLevelName(int id)
        { 
            // Always multiplies by 100, whatever the chapter. Process 3, level 7 gives 307 even in
            // chapter 2, where the row id is 3007.
            return curProcess * 100 + id;
        }

        public int GetCurrLevelName()
        {
            if(GameDate.IsNormalGame())
            {
                return curProcess * 100 + curLevel;
            }
            // Outside normal game mode the endless level replaces the current level. Process 2
            // with endless level 15 gives 215.
            return curProcess * 100 + endlessLevel;
        }

        /// <summary>
        /// Returns the per-process id stride for the current chapter. Chapter 1 or any unlisted
        /// value gives 100, chapter 2 gives 1000, and chapter 3 gives 10000.
        /// </summary>
        private int ChapterLevel()
        {
            int i = 100;
            switch (chapter)
            {
                case 1:
                    i = 100;
                    break;
                case 2:
                    i = 1000;
                    break;
                case 3:
                    i = 10000;
                    break;
                default:
                    break;
            }
            return i;
        }
    }
}
