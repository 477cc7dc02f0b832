/*
 * Pill ball that spins its "ball" child every frame and turns a "moveDir" child to follow the
 * road. OnInit caches the children and the renderer material and destroys the Rigidbody. OnShow
 * swaps in the material for the current ball data and places the pill: the double-colour type sits
 * along local z and spins about its forward axis, and the others sit along y and spin about up. It
 * accepts elimination from any ball or fire ball.
 */
using UnityEngine;

namespace DalviRia
{
    internal class Pills : Ball
    {
        private float roteSpeed = 1;

        private Transform pill;
        public Transform moveDir;
        private SkinnedMeshRenderer skinnedMeshRenderer;

        public override bool IsCanEliminate(Ball ball)
        {
            return true;
        }

        public override bool IsCanEliminate(FireBall ball)
        {
            return true;
        }

        public override bool IsCanEliminate(bool isEliminate)
        {
            return isEliminate;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            pill = transform.Find("ball");
            moveDir = transform.Find("moveDir");
            skinnedMeshRenderer = pill.GetComponent<SkinnedMeshRenderer>();
            mat = skinnedMeshRenderer.material;
            Destroy(transform.GetComponent<Rigidbody>());
        }

        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            SetMaterial();
            if (date.BallType == BallType.pillDoubleColor)
            {
                pill.localPosition = new Vector3(0, 0, -0.55f);
            }
            else
            {
                pill.localPosition = new Vector3(0, 0.55f, 0);
            }

            pill.localEulerAngles = new Vector3(0, 0, -180);
        }

        public void Update()
        {
            if (date != null)
            {
                if (date.BallType == BallType.pillDoubleColor)
                {
                    // roteSpeed is degrees per frame, not per second, because the rotation is not
                    // scaled by Time.deltaTime.
                    pill.Rotate(pill.forward * roteSpeed, Space.World);
                }
                else
                {
                    pill.Rotate(pill.up * roteSpeed, Space.World);
                }
            }
        }

        public override void UpdateBall()
        {
            base.UpdateBall();
            moveDir.rotation = GameEntry.Map.GetCurrLevelPointRot(process, this.BallDate.RoadIndex);
        }

        /// <summary>
        /// 设置材质
        /// </summary>
        public void SetMaterial()
        {
            Material material = GameBulletinBord.GetFireBall(date);
            // The material instance held so far is destroyed before the swap. Reading
            // skinnedMeshRenderer.material back gives the instance the renderer now uses, which
            // the render queue and texture changes below then act on.
            Destroy(mat);
            skinnedMeshRenderer.material = material;
            mat = skinnedMeshRenderer.material;
            // The pill's render queue is set to 3500 each time its material is swapped.
            SetRenderQueue(3500);
            if (date.BallType == BallType.pillDoubleColor)
            {
                SetDoubleTexture();
            }
        }
        private void SetDoubleTexture()
        {
            // Builds the texture from the first two DoubleColor entries, so a double-colour pill
            // needs both entries present.
            Texture texture = GameBulletinBord.GetDoubleColorTexture(BallDate.DoubleColor[0].ToString(), BallDate.DoubleColor[1].ToString());
            mat.SetTexture("_MainTex", texture);
        }
    }
}
