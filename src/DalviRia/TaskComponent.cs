/*
 * Keeps a daily set of tasks and each task's progress in settings. InitTodayTask draws
 * todayTaskSum distinct ids from the DRTasks table. RenewalTaskInfo then resets every task's
 * TaskItem and stores the chosen ids as one string. CompleteTask and ReceiveReward each load a
 * TaskItem, update it and write it back under "Task_" plus the id.
 */
using System;
using GameFramework.DataTable;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Progress record for one task; FinishSum counts completions toward the table's TaskSum.
    /// </summary>
    public class TaskItem
    {
        public bool IsComplete;
        public int FinishSum;
        public bool IsReceiveReward;

        public TaskItem() { }
        public TaskItem(int sum,bool complete)
        {
            IsComplete = complete;
            FinishSum = sum;
        }
        public void Complete()
        {
            IsComplete = true;
        }

        public void ReceiveReward()
        {
            IsReceiveReward = true;
        }

        public void SetSum(int sum)
        {
            FinishSum = sum;
        }
    }

    public class TaskComponent : GameFrameworkComponent
    {
        private IDataTable<DRTasks> drTask;
        private string taskPlayerPrefsKey = "Task_";
        private string todayTaskKey = "todayTaskKey";
        /// <summary>
        /// Number of tasks InitTodayTask picks for a day.
        /// </summary>
        private int todayTaskSum = 8;
        public IDataTable<DRTasks> DRTask
        {
            get
            {
                if (drTask == null)
                {
                    drTask = GameEntry.DataTable.GetDataTable<DRTasks>();
                }

                return drTask;
            }
        }

        public int TodayTaskSum
        {
            get { return todayTaskSum; }
        }

        Dictionary<int, TaskItem> taskInfo = new Dictionary<int, TaskItem>();

        private List<int> todayTaskIdList;
        public List<int> TodayTaskIdList
        {
            get
            {
                // Parsed from the stored string on first access; InitTodayTask replaces the field
                // directly.
                if (todayTaskIdList == null)
                {
                    todayTaskIdList = ConversionUtility.StringToList(GameEntry.Setting.GetString(todayTaskKey));
                }
                return todayTaskIdList;
            }
        }

        private List<int> allTaskIdList;
        public List<int> AllTaskIdList
        {
            get
            {
                if (allTaskIdList == null)
                {
                    allTaskIdList = new List<int>();
                    var tasks = DRTask.GetAllDataRows();
                    for (var i = 0; i < tasks.Length; i++)
                    {
                        allTaskIdList.Add(tasks[i].Id);
                    }
                }
                return allTaskIdList;
            }
        }


        /// <summary>
        /// 初始化今日任务列表
        /// </summary>
        public void InitTodayTask()
        {
            todayTaskIdList = new List<int>();
            List<int> candidateIds = new List<int>();
            var task = DRTask.GetAllDataRows();
            for (var i = 0; i < task.Length; i++)
            {
                candidateIds.Add(task[i].Id);
            }
            // Each picked id is removed from the candidates, so the day's list holds no
            // duplicates.
            for (var i = 0; i < todayTaskSum; i++)
            {
                int index = UnityEngine.Random.Range(0, candidateIds.Count);
                todayTaskIdList.Add(candidateIds[index]);
                candidateIds.RemoveAt(index);
            }

            RenewalTaskInfo();
        }

        public void RenewalTaskInfo()
        {
            //将所有的任务重置
            for (int i = 0; i < AllTaskIdList.Count; i++)
            {
                var taskItem = new TaskItem(0,false);                
                GameEntry.Setting.SetObject<TaskItem>(string.Format("{0}{1}",taskPlayerPrefsKey, AllTaskIdList[i]), taskItem);
            }
            var tempStr = ConversionUtility.ListToString(todayTaskIdList);
            GameEntry.Setting.SetString(todayTaskKey, tempStr);
        }

        /// <summary>
        /// 任务完成
        /// </summary>
        /// <param name="taskId">任务Id</param>
        public void CompleteTask(int taskId)
        {
            TaskItem taskItem = GetTaskItem(taskId);
            // Progress is capped at the target: with TaskSum 3 and FinishSum 2, this call stores 3
            // and marks the task complete, and later calls keep it at 3.
            var finishSum = taskItem.FinishSum + 1;
            var needSum = DRTask.GetDataRow(taskId).TaskSum;
            if (finishSum >= needSum)
            {
                taskItem.SetSum(needSum);
                taskItem.Complete();
            }
            else
            {
                taskItem.SetSum(finishSum);
            }
            
            GameEntry.Setting.SetObject<TaskItem>(string.Format("{0}{1}", taskPlayerPrefsKey, taskId), taskItem);
        }

        public void ReceiveReward(int taskId)
        {
            TaskItem taskItem = GetTaskItem(taskId);
            // Loads, flags and writes back under the same key that CompleteTask uses.
            taskItem.ReceiveReward();
            GameEntry.Setting.SetObject<TaskItem>(string.Format("{0}{1}", taskPlayerPrefsKey, taskId), taskItem);
        }

        public TaskItem GetTaskItem(int taskId)
        {
            return GameEntry.Setting.GetObject<TaskItem>(string.Format("{0}{1}", taskPlayerPrefsKey,taskId));
        }

        public DRTasks GetDRTask(int taskId)
        {
            return DRTask.GetDataRow(taskId);
        }
    }
}
