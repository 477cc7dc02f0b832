/*
 * Keeps exactly one toggle selected among the Toggle components under this object and reports each
 * change to registered callbacks. Init gathers the child toggles, ties them to the ToggleGroup and
 * hooks each one's change event to OnTabChange. Selecting by name or index only sets isOn, and the
 * resulting event drives OnTabChange, which updates the current toggle and its index and then
 * calls the callbacks. RemoveToggle must keep that current toggle and index in step when the list
 * shrinks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia {
    [RequireComponent(typeof(ToggleGroup))]
    public class Tab : MonoBehaviour {
        private ToggleGroup toggleGroup;
        private List<Toggle> toggles;

        private Toggle currentSelectToggle;
        /// <summary>
        /// Zero-based position in toggles; callbacks receive it plus one, so the second tab is
        /// reported as 2.
        /// </summary>
        private int currentSelectToggleIndex;

        private List<Action<string, int>> selectedListener;
        private List<Action<string, int>> unselectedListener;

        private bool isInit;

        private void Awake() {
            Init();
        }

        /// <summary>
        /// Runs only once, and the listener-adding methods call it too, so callbacks can be
        /// registered before Awake has run.
        /// </summary>
        public void Init() {
            if (isInit) return;
            isInit = true;

            selectedListener = new List<Action<string, int>>(5);
            unselectedListener = new List<Action<string, int>>(5);

            toggles = new List<Toggle>();
            toggleGroup = GetComponent<ToggleGroup>();
            // Passing true also collects toggles on inactive children.
            GetComponentsInChildren(true, toggles);

            for (int i = 0; i < toggles.Count; i++) {
                var toggle = toggles[i];
                toggle.group = toggleGroup;
                toggle.onValueChanged.AddListener(OnTabChange);

                // If several toggles start on, only the first one found stays on, so the group
                // begins with at most one selection.
                if (toggle.isOn) {
                    if (currentSelectToggle == null) {
                        currentSelectToggle = toggle;
                        currentSelectToggleIndex = i;
                    }
                    else {
                        toggle.isOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前选中Toggle的名字
        /// </summary>
        public string GetSelectedName() {
            if (currentSelectToggle != null) {
                return currentSelectToggle.name;
            }
            return null;
        }

        public void SetSelectedName(string toggleName) {
            for (int i = 0; i < toggles.Count; i++) {
                var toggle = toggles[i];
                // Only the first toggle with a matching name is used; an unknown name changes
                // nothing.
                if (toggle.name == toggleName) {
                    if (toggle.isOn) break;
                    // Setting isOn fires the toggle's change event, which runs OnTabChange and
                    // then the callbacks.
                    toggle.isOn = true;
                    break;
                }
            }
        }

        public int GetSelectedIndex() {
            if (currentSelectToggle != null) {
                // Returns the zero-based position, unlike the callbacks, or -1 when nothing is
                // selected.
                return toggles.IndexOf(currentSelectToggle);
            }
            return -1;
        }

        public void SetSelectedIndex(int index) {
            if (index >= 0 && index < toggles.Count) {
                toggles[index].isOn = true;
            }
        }

        /// <summary>
        /// 动态添加 Toggle
        /// </summary>
        public int AddToggle(Toggle toggle) {
            if (toggle != null && !toggles.Contains(toggle)) {
                toggle.isOn = false;
                toggle.group = toggleGroup;
                toggle.onValueChanged.AddListener(OnTabChange);
                toggles.Add(toggle);
                // The returned count is the added toggle's one-based position, e.g. 4 when three
                // toggles were already present.
                return toggles.Count;
            }
            return -1;
        }

        /// <summary>
        /// 动态移除 Toggle
        /// </summary>
        public void RemoveToggle(Toggle toggle) {
            if (toggle != null) {
                int index = toggles.IndexOf(toggle);
                if (index >= 0) {
                    toggles.RemoveAt(index);
                    if (currentSelectToggle == toggle) {
                        currentSelectToggle = null;
                        currentSelectToggleIndex = -1;
                        // The first remaining toggle takes over. It is made current before isOn is
                        // set, so OnTabChange finds it already current and returns, and no
                        // callback runs.
                        if (toggles.Count > 0) {
                            currentSelectToggle = toggles[0];
                            currentSelectToggle.isOn = true;
                            currentSelectToggleIndex = 0;
                        }
                    }
                    else {
                        // Only toggles after the removed slot shift down by one, so the search
                        // starts there; a current toggle before that slot keeps its index.
                        for (int i = index; i < toggles.Count; i++) {
                            if (currentSelectToggle == toggles[i]) {
                                currentSelectToggleIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 增加内部回调函数
        /// arg1: Toggle 名字
        /// arg2: Toggle 序号
        /// </summary>
        public void AddSelectedListener(Action<string, int> listener) {
            Init();
            selectedListener.Add(listener);
        }

        public void AddUnselectedListener(Action<string, int> listener) {
            Init();
            unselectedListener.Add(listener);
        }

        public void RemoveSelectedListener(Action<string, int> listener) {
            selectedListener.Remove(listener);
        }

        public void RemoveAllSelectedListeners() {
            selectedListener.Clear();
        }

        public void RemoveUnselectedListener(Action<string, int> listener) {
            unselectedListener.Remove(listener);
        }

        public void RemoveAllUnselectedListeners() {
            unselectedListener.Clear();
        }

        /// <summary>
        /// Every toggle's change event calls this, and calls with false are ignored. It takes the
        /// first toggle that is on. If that toggle is not already current, it tells the unselected
        /// callbacks about the previous toggle and then the selected callbacks about the new one.
        /// </summary>
        private void OnTabChange(bool isSelect) {
            if (isSelect) {
                for (int i = 0; i < toggles.Count; i++) {
                    var toggle = toggles[i];
                    if (toggle.isOn) {
                        if (toggle == currentSelectToggle) return;
                        if (currentSelectToggle != null) {
                            CallUnselectedListener(currentSelectToggle, currentSelectToggleIndex + 1);
                        }
                        currentSelectToggle = toggle;
                        currentSelectToggleIndex = i;
                        CallSelectedListener(currentSelectToggle, currentSelectToggleIndex + 1);
                        break;
                    }
                }
            }
        }

        private void CallSelectedListener(Toggle toggle, int index) {
            // Runs from last to first, so the most recently added callback is called first; null
            // entries are skipped.
            for (int i = selectedListener.Count - 1; i >= 0; i--) {
                selectedListener[i]?.Invoke(toggle.name, index);
            }
        }

        private void CallUnselectedListener(Toggle toggle, int index) {
            for (int i = unselectedListener.Count - 1; i >= 0; i--) {
                unselectedListener[i]?.Invoke(toggle.name, index);
            }
        }

        private void OnDestroy() {
            RemoveAllSelectedListeners();
            RemoveAllUnselectedListeners();
            toggles.Clear();
            selectedListener = null;
        }
    }
}
