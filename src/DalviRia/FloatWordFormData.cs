/*
 * Carries the settings for one floating word: a position, the text, a camera, a height, a time and
 * a FloatWordType. All of them are fixed by the constructor and exposed only through read-only
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalviRia
{
    public class FloatWordFormData
    {
        private Vector3 pos;
        private Camera cam;
        private float height;
        private float time;
        private string word;
        private FloatWordType floatWordType;

        public FloatWordFormData(Vector3 pos, string word, Camera cam, float height, float time, FloatWordType floatWordType )
        {
            this.pos = pos;
            this.word = word;
            this.cam = cam;
            this.height = height;
            this.time = time;
            this.floatWordType = floatWordType;
        }

        public Vector3 Pos => pos;

        public Camera UICamera => cam;

        public float Height => height;

        /// <summary>
        /// Inside this class the name Time refers to this property, so UnityEngine.Time would need
        /// its full name here.
        /// </summary>
        public float Time => time;

        public string Word => word;

        public FloatWordType FloatWordType => floatWordType;
    }
}
