/*
 * Drives a loading screen: while enabled, it fills a progress image over a random
 * two-to-four-second span and slides a marker and an effect along the bar, then waits for LoadEnd
 * before handing control back to the current ProcedureGame. OnEnable starts the run and picks the
 * background, Update advances it each frame, and disabling the object resets the bar and positions
 * for the next use.
 */
using System;
using System.Collections;
using DalviRia;
using UnityEngine;
using UnityEngine.UI;
namespace DalviRia
{
    public class LoadForm : MonoBehaviour
    {
        public Image process;
        public RectTransform nurse;
        public Transform loadEffect;
        public GameObject NormalBg;
        public GameObject ChangeBg;
        public bool LoadEnd { get; set; }

        private float loadTime=2;
        
		private Vector3 originaPos;
        private Vector3 effectOriginalPos;
        private float proceeLength;
        private Boolean isStart;
        private Single timer;
        private Single value;
        private float offsetX;
        public void Awake()
        {
            // Cached once so that each frame's fill step can be turned into the same horizontal
            // distance along the bar.
            proceeLength = process.rectTransform.rect.width;
            originaPos = nurse.position;
            effectOriginalPos = loadEffect.position;
        }
        public void OnEnable()
        {
            isStart = true;
            loadTime = UnityEngine.Random.Range(2f, 4f);
            loadEffect.gameObject.SetActive(true);
            if (GameDate.IsNormalGame())
            {
                NormalBg.SetActive(true);
                ChangeBg.SetActive(false);
            }
            else
            {
                NormalBg.SetActive(false);
                ChangeBg.SetActive(true);
            }
        }
        public void OnDisable()
        {
            isStart = false;
            timer = 0;
            process.fillAmount = 0;
            nurse.position = originaPos;
            loadEffect.position = effectOriginalPos;
        }

        public void Update()
        {
            if (isStart)
            {
                timer += Time.deltaTime;
                // This is the per-frame share of the whole bar; for example, a loadTime of 3 and a
                // deltaTime of 0.02 add about 0.0067 of fill.
                value = Time.deltaTime / loadTime;
                UpdateProcess(value);
                // All three conditions must hold: the bar has had its time, it is full, and
                // LoadEnd is true; this class only ever clears LoadEnd.
                if (timer >= loadTime && process.fillAmount >= 1 && LoadEnd)
                {
                    timer = 0f;
                    // Clearing isStart stops a second finish from starting during the one-second
                    // wait in LoadFinish.
                    isStart = false;
                    LoadEnd = false;
                    GC.Collect();
                    StartCoroutine(LoadFinish());
                }
            }
        }

        private IEnumerator LoadFinish()
        {
            yield return new WaitForSeconds(1);
            (GameEntry.Procedure.CurrentProcedure as ProcedureGame).PreLoadComplect();
            gameObject.SetActive(false);
        }

        private void UpdateProcess(float value)
        {
            process.fillAmount += value;
            if (process.fillAmount >= 1)
            {
                if (loadEffect.gameObject.activeInHierarchy)
                {
                    loadEffect.gameObject.SetActive(false);
                }
            }
            else
            {
                offsetX = proceeLength * value;
                nurse.localPosition += new Vector3(offsetX, 0, 0);
                loadEffect.localPosition += new Vector3(offsetX, 0, 0);
            }
        }
    }
}
