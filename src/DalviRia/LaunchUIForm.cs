/*
 * Plays a launch intro. The children of VirusParent are revealed one per second, each with a disco
 * animation trigger, and then each revealed background spreads outward by raising _Radiu on its
 * own material. After the last reveal, a dialogue opens whose callback opens the map form and
 * closes this one. OnInit prepares one material per virus, and OnUpdate drives the timer, the
 * reveals and the spreading.
 */
using System;
using UnityGameFramework.Runtime;
using GameFramework.FileSystem;
using GameFramework.Resource;
using GameFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviRia
{
    internal class LaunchUIForm : UGuiForm {

        public GameObject VirusParent;
        public Material SperseMat;
        private GameObject initUI;
        float durationTime = 2;
        float time;
        int virusIndex;
        private GameObject[] VirusArray;
        private Material[] VirusBgMat;
        private float[] VirusDisperse;
        float speed;
        public override void OnInit(object userData) {
            base.OnInit(userData);
            // The init form is found by a fixed scene path and hidden if it is still active.
            initUI = GameObject.Find("UI/UI Form Instances/UIInit");
            if (initUI.activeInHierarchy) {
                initUI.SetActive(false);
            }

            int virusCount = VirusParent.transform.childCount;
            VirusArray = new GameObject[virusCount];
            VirusBgMat = new Material[virusCount];
            VirusDisperse = new float[virusCount];

            for (int i = 0; i < virusCount; i++)
            {
                VirusArray[i] = VirusParent.transform.GetChild(i).gameObject;
                Transform bg = VirusArray[i].transform.Find("bg");
                // Each virus gets its own copy of SperseMat, so each radius animates on its own.
                // The Image colour is copied into _MainColor, and the radius starts at 0.
                VirusBgMat[i] = UnityEngine.Object.Instantiate(SperseMat);
                bg.GetComponent<Image>().material = VirusBgMat[i];
                VirusBgMat[i].SetColor("_MainColor",bg.GetComponent<Image>().color);
                VirusBgMat[i].SetFloat("_Radiu", 0);
                VirusDisperse[i] = 0;
            }
            // 0.5 / 2 = 0.25 per second, so a background reaches radius 0.5 about two seconds
            // after its reveal.
            speed = 0.5f / durationTime;
        }

        public override void OnOpen(object userData) {
            base.OnOpen(userData);
        }

        public override void OnClose(bool isShutdown, object userData) {
            base.OnClose(isShutdown, userData);
            // Only the reveal timer and counter are reset here.
            time = 0;
            virusIndex = 0;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds) {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Only revealed viruses (index below virusIndex) spread. This loop runs before the
            // early return, so the last ones keep spreading after every virus has been revealed.
            for (int i = 0; i < virusIndex; i++)
            {
                if (VirusDisperse[i] < 0.5)
                {
                    VirusDisperse[i] += speed * Time.deltaTime;
                    VirusBgMat[i].SetFloat("_Radiu", VirusDisperse[i]);
                }
            }

            if (virusIndex>=VirusArray.Length)
            {
                return;
            }

            time += elapseSeconds;

            // The timer is reset to 0 instead of reduced by 1, so reveals are at least one second
            // apart. Four children appear at about 1, 2, 3 and 4 seconds.
            if (time >= 1)
            {
                time = 0;
                VirusArray[virusIndex].SetActive(true);
                VirusArray[virusIndex].GetComponent<Animator>().SetTrigger("isDisco");
                virusIndex++;
            }

            // This is true only on the frame that reveals the last virus. Later frames return at
            // the earlier check, so OpenNurse starts once.
            if (virusIndex == VirusArray.Length)
            {
                OpenNurse();
            }
        }

        private async void OpenNurse()
        {
            // After the wait, dialogue 1 opens with EnterMap as its callback, and the virus group
            // is hidden.
            await GameEntry.Timer.WaitAsync(2000);
            DialogueFormData dialogueFormData = new DialogueFormData(1,EnterMap);
            GameEntry.UI.OpenUIForm(UIType.DialogueForm, dialogueFormData);
            VirusParent.SetActive(false);
        }
        

        private void EnterMap()
        {
            // The map form is opened before this form closes itself.
            GameEntry.UI.OpenUIFormSynchronous(UIType.MapUIForm, true);
            GameEntry.UI.CloseUIForm(this);
        }
    }
}
