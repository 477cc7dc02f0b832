/*
 * Speeds up a particle effect while it is shown. OnShow sets the simulation speed to 0.1 and works
 * out a rate of 1 / DurationTime. Every frame then adds rate × deltaTime, so after DurationTime
 * seconds the speed has grown by 1, from 0.1 to 1.1.
 */
using GameFramework;
using UnityEngine;
using UnityGameFramework.Runtime;

//发射积攒效果

namespace DalviRia
{
    public class AccumulateEffect : Effect
    {
        private float                               speedUpRate;
        private ParticleSystem                      particleSystem;

        public override void OnShow(object userData)
        {
            base.OnShow(userData);

            // With DurationTime 2, the rate is 0.5 per second.
            speedUpRate = 1f / effectData.DurationTime;

            particleSystem =CachedTransform.GetComponent<ParticleSystem>();
            var main = particleSystem.main;
            main.simulationSpeed = 0.1f;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {   
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            var main = particleSystem.main;
            // This uses Time.deltaTime, not the elapseSeconds argument.
            main.simulationSpeed += speedUpRate * Time.deltaTime;
        }



    }
}
