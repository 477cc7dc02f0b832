/*
 * Projectile entity whose owner calls its methods each frame: UpdateMove and IsOutDistance for
 * straight flight, UpdateInsert after MoveToOrbital for circling a center, and IsCross for hit
 * tests against balls and map masks. It turns off base shadow updates, keeps its own material
 * instance for alpha and per-ball textures, and clears its motion state in OnHide so a pooled
 * instance starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class FireBall : EntityBase
    {
        private BallDate date;
        private Rect rect;
        private SkinnedMeshRenderer skinnedMeshRenderer;

        private float arriveAngle;//移动目标角度
        private Vector3 direction;//移动方向
        private Vector3 center;//中心点
        private float rotateSpeed;
        private float angle;
        private float moveDistance;
        private bool isFire;

        private System.Action fireEffectHandle;

        private bool isInInsert;

        /// <summary>
        /// 炮弹数据
        /// </summary>
        public BallDate BallDate { get { return date; } }

        public Material Mat { get { return mat; } }

        /// <summary>
        /// 是否正在插空
        /// </summary>
        public bool IsInInsert { get { return isInInsert; } }
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            date = userData as BallDate;
            isOnShadow = false;
            skinnedMeshRenderer = transform.Find("ball").GetComponent<SkinnedMeshRenderer>();
            // Instance material: SetMaterial later destroys it, so it must not be a shared asset.
            mat = skinnedMeshRenderer.material;
        }
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            date = userData as BallDate;
            rect = GameEntry.Map.Rect;
            Mat.SetFloat("_AlphaFlag", 1);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }
        public override void OnAttachTo(UnityGameFramework.Runtime.EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            base.OnAttachTo(parentEntity, parentTransform, userData);
            CachedTransform.localPosition = Vector3.zero;
            CachedTransform.localEulerAngles = new Vector3(0, 0, -180);
        }

        public void Fire()
        {
            isFire = true;
            // The effect system receives fireEffectHandle by ref and may store a callback in it,
            // which IsCross invokes on a hit when no mask list exists.
            GameEntry.Effect.FirePillEffect(Entity.Id,ref fireEffectHandle);
        }

        /// <summary>
        /// 移动到轨道上
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="dir"></param>
        /// <param name="center"></param>
        /// <param name="rotateSign"></param>
        public void MoveToOrbital(float angle,Vector3 dir,Vector3 center,int rotateSign)
        {
            arriveAngle = angle;
            direction = dir;
            this.center = center;
            // Makes the full angle take GameDate.InsertTime seconds; 90 degrees over 0.5 s gives
            // 180 degrees per second.
            rotateSpeed = angle / GameDate.InsertTime;
            rotateDir = rotateSign;
        }

        private int rotateDir = 1;

        public void SetInsert(bool b)
        {
            isInInsert = b;
        }

        public void UpdateInsert()
        {
                angle += Time.deltaTime*rotateSpeed;
                // Rotates the direction about world y by the accumulated signed angle and places
                // the ball GameDate.MinDistance from center along it, so it moves on a circle of
                // that radius.
                CachedTransform.position = Quaternion.Euler(0,rotateDir*angle,0) * direction.normalized * GameDate.MinDistance + center;
        }


        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            // Lets the ball data do its own cleanup before the fields are reset.
            if (date != null)
                date.Hide();
            isFire = false;
            angle = 0;
            arriveAngle = 0;
            rotateSpeed = 0;
            moveDistance = 0;
            rotateDir = 1;
            isInInsert = false;
        }

        /// <summary>
        /// 是否碰撞
        /// </summary>
        /// <param name="ball"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public bool IsCross(Ball ball,float radius)
        {
            // Outside the radius is a miss; inside, masks near this projectile can still block the
            // hit.
            if (Vector3.Distance(CachedTransform.position, ball.CachedTransform.position) <= radius)
            {
                List<Vector3> posList = GameEntry.Map.GetCurrMaskPosList();
                if (posList != null)
                {
                    for (int i =0;i <posList.Count;i ++)
                    {
                        if (Vector3.Distance(CachedTransform.position, posList[i]) <= GameDate.MaskRadius)
                        {
                            // A ball drawn below mask i's queue of 3600 + i*200 is behind that
                            // mask and cannot be hit; for i = 1 a ball at 3700 is below 3800, so
                            // the test fails.
                            if (ball.Mat.renderQueue < (3600 + i*200))
                                return false;
                        }
                    }
                    return true;
                }
                else
                {
                    // A hit with no mask list runs the stored fire effect callback, if any, before
                    // reporting true.
                    fireEffectHandle?.Invoke();
                    return true;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each step's distance; once the sum reaches GameDate.PillMaxDis it resets to 0 and
        /// returns true once.
        /// </summary>
        public bool IsOutDistance(float dis)
        {
            moveDistance += dis;
            if (moveDistance >= GameDate.PillMaxDis)
            {
                moveDistance = 0;
                return true;
            }
            return false;
        }

        public void UpdateMove(float speed)
        {
            // No delta time here, so speed is the distance moved per call.
            CachedTransform.position +=  CachedTransform.forward * speed;
        }

        /// <summary>
        /// 赋予物体材质
        /// </summary>
        /// <param name="date"></param>
        public void SetMaterial(BallDate date)
        {
            Material mat = GameBulletinBord.GetFireBall(date);
            // Destroys the current instance before replacing it, so repeated calls do not pile up
            // materials.
            Destroy(this.mat);
            skinnedMeshRenderer.material = mat;
            this.mat = skinnedMeshRenderer.material;
            if(date.BallType == BallType.pillDoubleColor)
            {
                SetDoubleTexture();
            }
        }

        /// <summary>
        /// 设置双色贴图
        /// </summary>
        private void SetDoubleTexture()
        {
            // Two-color balls get a texture built from the two DoubleColor entries, which must
            // both exist.
            Texture tex = GameBulletinBord.GetDoubleColorTexture(BallDate.DoubleColor[0].ToString(), BallDate.DoubleColor[1].ToString());
            mat.SetTexture("_MainTex", tex);
        }

    }
}
