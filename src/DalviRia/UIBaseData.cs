/*
 * Base payload for forms, holding an optional background texture that Clear resets to null.
 */
using UnityEngine;

namespace DalviRia
{
    public class UIBaseData
    {

        Texture fuzzyTex;

        public Texture FuzzyTex { get => fuzzyTex; }

        public void SetFuzzyTex(Texture texture)
        {
            this.fuzzyTex = texture;
        }


        public virtual void Clear()
        {
            this.fuzzyTex = null;
        }
    }
}
