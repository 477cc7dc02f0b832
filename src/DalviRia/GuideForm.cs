/*
 * Shows a tutorial spotlight over the game board. On open, userData picks the guide step. The form
 * reads the current battery's position and those of the chosen balls, converts them to UI space,
 * and stores them in a vector array passed to the mask shader. It sets the highlight size, lays
 * out corner markers around the target highlight and side markers around the battery, and points
 * an arrow from battery to target. All of these pulse through endless DOTween yoyo loops, which
 * OnClose kills. It also writes the target's world midpoint and spread angle into GameEntry.Guide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalviRia
{
    public class GuideForm : UGuiForm
    {
        public Transform Arrow;
        /// <summary>
        /// Material of the "mask" child's Image, driven through the _Radius, _ItemNum, _Item and
        /// _Size shader properties.
        /// </summary>
        private Material bgMat;
        /// <summary>
        /// Slot 0 holds the battery and slot 1 the target highlight. The array is created once at
        /// length 10 and reused, so every SetVectorArray call passes the same size.
        /// </summary>
        private Vector4[] hightsArray;
        private Vector3 targetPos, sourcePos;
        /// <summary>
        /// Radius in UI units used both for the shader's battery circle and for the distance of the
        /// battery markers from its center.
        /// </summary>
        private int batteryRadius = 87;
        /// <summary>
        /// VirusGuide's switch positions indices 0 to 3 as the four corners of the highlight.
        /// </summary>
        public Transform[] virusArray;
        public Transform[] batteryArray;
        private int guideIndex;
        private float scale;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            bgMat = transform.Find("mask").GetComponent<Image>().material;
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a boxed int. 0 selects the four-ball step, and any other value
            // selects the two-ball step.
            guideIndex = (int)userData;
            InitMaterialData();
            SetHightsObjetct(guideIndex);
            ArrowGuide();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Each Kill targets what its tweens were created on: the arrow and marker transforms,
            // and the material for the size and radius pulses. Without it, these infinite loops
            // would keep running after close.
            DOTween.Kill(Arrow);
            DOTween.Kill(bgMat);
            for (int i = 0; i < virusArray.Length; i++)
            {
                DOTween.Kill(virusArray[i]);
            }
            for (int i = 0; i < batteryArray.Length; i++)
            {
                DOTween.Kill(batteryArray[i]);
            }
        }

        void InitMaterialData()
        {
            // Sets the starting radius; SetMaskMat later pulses it up to 110%.
            bgMat.SetFloat("_Radius",batteryRadius);           
        }

        void SetHightsObjetct(int guideIndex)
        {
            if (hightsArray == null)
            {
                hightsArray = new Vector4[10];
            }
            // Needs a current battery on GameBulletinBord.FireManager; its world position is the
            // origin for the angle computations below.
            var batteryPos = GameBulletinBord.FireManager.CurrBattery.CachedTransform.position;

            //中心炮台
            sourcePos = GameEntry.Map.WorldToUIPos(GameBulletinBord.FireManager.CurrBattery.CachedTransform.position + new Vector3(0, 0.5f, 0));            
            // Stored as a Vector4 with w = 0; the battery point is lifted 0.5 world units before
            // conversion to UI space.
            hightsArray[0] = sourcePos;
            //目标球体
            var allBalls = GameBulletinBord.BallManager.GetAllBall();
            var balls = new List<Ball>();
            // Step 0 needs at least four balls. For example, if balls 0 and 3 map to (100,300) and
            // (300,300) in UI space, targetPos is (200,300) and the highlight center in slot 1
            // becomes (200,320). Slots 2 to 4 keep ball positions, but the shader reads only the
            // first two entries.
            if (guideIndex == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    balls.Add(allBalls[i]);
                    hightsArray[i + 1] = GameEntry.Map.WorldToUIPos(balls[i].CachedTransform.position);
                }
                GameEntry.Guide.TargetPos = (balls[0].CachedTransform.position + balls[3].CachedTransform.position) / 2;
                // The unsigned angle around the up axis between the battery-to-ball directions of
                // the two outer balls.
                GameEntry.Guide.Angle = Mathf.Abs(Vector3.SignedAngle(balls[0].CachedTransform.position - batteryPos, balls[3].CachedTransform.position - batteryPos, Vector3.up));
                targetPos = (hightsArray[1] + hightsArray[4]) / 2;
                hightsArray[1] = targetPos + new Vector3(0, 20, 0);      
                SetMaskMat(2, new Vector4(140, 60, 0, 0));
                VirusGuide(hightsArray[1], new Vector2(140, 60));
                BatteryGuide(hightsArray[0], batteryRadius);
            }
            else
            {
                // The other step uses balls 2 and 3, so it needs at least four balls as well;
                // their midpoint plus 20 in y becomes the highlight center.
                for (int i = 0; i < 2; i++)
                {
                    balls.Add(allBalls[i + 2]);
                    hightsArray[i + 1] = GameEntry.Map.WorldToUIPos(balls[i].CachedTransform.position);
                }
                GameEntry.Guide.TargetPos = (balls[0].CachedTransform.position + balls[1].CachedTransform.position) / 2;
                GameEntry.Guide.Angle = Mathf.Abs(Vector3.SignedAngle(balls[0].CachedTransform.position - batteryPos, balls[1].CachedTransform.position - batteryPos, Vector3.up));
                targetPos = (hightsArray[1] + hightsArray[2]) / 2;
                hightsArray[1] = targetPos + new Vector3(0, 20, 0);
                SetMaskMat(2, new Vector4(60, 70, 0, 0));
                VirusGuide(hightsArray[1], new Vector2(60, 70));
                BatteryGuide(hightsArray[0], batteryRadius);
            }
        }

        /// <summary>
        /// Must run after SetHightsObjetct, which sets sourcePos and targetPos. The arrow moves
        /// between 70% and 80% of the way from battery to target; for example, with source (0,0)
        /// and target (0,500) it moves between y 350 and 400 every 0.5 s. It aims at targetPos, not
        /// at the raised highlight center.
        /// </summary>
        void ArrowGuide()
        {
            Arrow.gameObject.SetActive(true);
          
            var dir = targetPos - sourcePos;
            Vector3 startpos = sourcePos + dir * 0.7f;
            Vector3 targetpos = sourcePos + dir * 0.8f;
            Arrow.localPosition = startpos;
            Arrow.DOLocalMove(targetpos, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// size is taken as half-extents, so the markers sit on the corners at center ± size and
        /// bounce 10 units further outward diagonally while scaling to 0.8. For example, with
        /// center (200,320) and size (140,60), marker 0 sits at (60,380) and moves to (50,390).
        /// </summary>
        void VirusGuide(Vector3 center, Vector2 size)
        {
            for (int i = 0; i < virusArray.Length; i++)
            {
                float maskX = 0, maskY = 0;
                float dirX=0 ,dirY=0;
                float offset = 10;
                switch (i)
                {
                    case 0:
                        maskX = center.x - size.x; maskY = center.y + size.y;
                        dirX = maskX - offset; dirY = maskY + offset;
                        break;
                    case 1:
                        maskX = center.x + size.x; maskY = center.y + size.y;
                        dirX = maskX + offset; dirY = maskY + offset;
                        break;
                    case 2:
                        maskX = center.x + size.x; maskY = center.y - size.y;
                        dirX = maskX + offset; dirY = maskY - offset;
                        break;
                    case 3:
                        maskX = center.x - size.x; maskY = center.y - size.y;
                        dirX = maskX - offset; dirY = maskY - offset;
                        break;
                    default:
                        break;
                }
                virusArray[i].localPosition = new Vector3(maskX, maskY, 0);
                Vector3 targetPos = new Vector3(dirX, dirY, 0);
                virusArray[i].DOScale(0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                virusArray[i].DOLocalMove(targetPos, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// Markers go above, right of, below and left of the center at distance radiu and bounce 10
        /// units outward. With center (0,0) and radius 87, marker 1 moves from (87,0) to (97,0).
        /// </summary>
        void BatteryGuide(Vector3 center, float radiu)
        {
            for (int i = 0; i < batteryArray.Length; i++)
            {
                float positionX = 0, positionY = 0;
                float dirX = center.x, dirY = center.y;
                float offset = 10;
                switch (i)
                {
                    case 0:
                        positionX = center.x; positionY = center.y + radiu;
                        dirX = positionX; dirY = positionY + offset;
                        break;
                    case 1:
                        positionX = center.x + radiu; positionY = center.y;
                        dirX = positionX + offset; dirY = positionY;
                        break;
                    case 2:
                        positionX = center.x; positionY = center.y - radiu;
                        dirX = positionX; dirY = positionY - offset;
                        break;
                    case 3:
                        positionX = center.x - radiu; positionY = center.y;
                        dirX = positionX - offset; dirY = positionY;
                        break;
                    default:
                        break;
                }
                batteryArray[i].localPosition = new Vector3(positionX, positionY, 0);
                Vector3 targetPos = new Vector3(dirX, dirY, 0);
                batteryArray[i].DOScale(0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                batteryArray[i].DOLocalMove(targetPos, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// itemSum 2 makes the shader use only slots 0 and 1. Size and radius then pulse to 110%:
        /// (140,60) to (154,66), and 87 to 95.7.
        /// </summary>
        void SetMaskMat(int itemSum, Vector4 size)
        {
            bgMat.SetInt("_ItemNum", itemSum);
            bgMat.SetVectorArray("_Item",hightsArray);
            bgMat.SetVector("_Size",size);
            bgMat.DOVector(size * 1.1f, "_Size", 0.5f).SetLoops(-1, LoopType.Yoyo);
            bgMat.DOFloat(batteryRadius * 1.1f, "_Radius", 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
