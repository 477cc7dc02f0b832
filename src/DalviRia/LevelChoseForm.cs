/*
 * An empty UGuiForm subclass that adds no members and behaves as the base form.
 */
using UnityGameFramework.Runtime;
using GameFramework.FileSystem;
using GameFramework.Resource;
using GameFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalviRia
{
    public class LevelChoseForm : UGuiForm
    {
        
    }
}
