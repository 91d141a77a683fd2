/*
 * Turns off swimming for the local player and lowers the game camera's minimum water distance for
 * a dive period, then restores both for a surface period, repeating the cycle until the effect
 * stops. Setup derives the dive time, sink-speed cap, fall-damage multiplier and movement
 * modifier, optionally scaled by a skill level. UpdateStatusEffect drives the two timers from
 * those values, and Stop restores swimming and the camera. The Modify overrides apply the derived
 * values, and the tooltip reads the public fields.
 */
using System.Text;
using UnityEngine;
namespace Assembly_Cynerel
{
    public class SE_Diving_HS : StatusEffect
    {
        /// <summary>
        /// Durations are in seconds; the tooltip divides by 60, so 600 shows as 10m.
        /// </summary>
        public float m_diveDuration = 600f;

        public float m_surfaceDuration = 120f;

        public float m_dropSpeed = 1f;

        public float m_movementSpeedModifier = -0.5f;

        public float m_sinkDamageModifier = 1f;

        [Header("__Diving__")]
        public Skills.SkillType m_diveSkill;
        public bool m_useDiveSkillLevel = false;

        [Header("Camera Settings")]
        public float m_waterDistance = -45f;

        [Header("Logging")]
        public bool m_enableLogging = false;

        [Header("Tooltips")]
        public bool m_autoTooltip = true;

        private float skillLevel;

        private float diveTimer = 0f;

        private float diveTime;

        private float dropSpeed = 0f;

        private float surfaceTimer = 0f;

        private bool onSurface = false;

        private float sinkSpeed;

        private float damageReductionFromSkill;

        private float damageReduction;

        private float speedModifier;

        /// <summary>
        /// Set from the asset name in OnEnable and used by CanAdd to refuse a second copy of this
        /// effect on the same character.
        /// </summary>
        private string m_prefabNameOfThisScriptableObject;

        public void OnEnable()
        {
            this.m_prefabNameOfThisScriptableObject = base.name.ToString() ?? "";
            if(this.m_autoTooltip)
            {
                this.m_tooltip = "$effect_effects_ah";
            }
        }

        public override bool CanAdd(Character character)
        {
            if(character.GetSEMan().HaveStatusEffect(this.m_prefabNameOfThisScriptableObject))
            {
                if (this.m_enableLogging) { Debug.Log($"Effect already active: {this.m_prefabNameOfThisScriptableObject}"); };
                return false;
            }
            else{
                return base.CanAdd(character);
            }
        }

        public override void Setup(Character character)
        {
            base.Setup(character);
            // Only players get derived values. For anything else diveTime, sinkSpeed,
            // damageReduction and speedModifier stay 0, so the first update switches straight to
            // the surface phase and the walk-velocity cap does nothing.
            if (m_character as Player)
            {
                if(m_useDiveSkillLevel)
                {
                    // Example at skill 10: diveTime 600+600=1200, sinkSpeed 1+0.4=1.4,
                    // damageReduction 1-0.1=0.9, speedModifier -0.5+0.05=-0.45.
                    this.skillLevel         = this.m_character.GetSkillLevel(this.m_diveSkill);
                    this.diveTime           = this.m_diveDuration + ( this.skillLevel * 60f );
                    // The scaled values are written back into the public fields so the tooltip
                    // shows the skill-adjusted dive time, drop speed and damage.
                    this.m_diveDuration     = this.diveTime;
                    this.dropSpeed          = 0.04f * this.skillLevel;
                    this.sinkSpeed          = this.m_dropSpeed + this.dropSpeed;
                    this.m_dropSpeed        = this.sinkSpeed;
                    this.damageReductionFromSkill = 0.01f * this.skillLevel;
                    this.damageReduction    = this.m_sinkDamageModifier - this.damageReductionFromSkill;
                    this.m_sinkDamageModifier = this.damageReduction;
                    this.speedModifier      = this.m_movementSpeedModifier + (0.005f * this.skillLevel);
                }
                else
                {
                    this.diveTime           = this.m_diveDuration;
                    this.sinkSpeed          = this.m_dropSpeed;
                    this.damageReduction    = this.m_sinkDamageModifier;
                    this.speedModifier      = this.m_movementSpeedModifier;
                }
                
                    // Acts on the local player and the main camera, not on m_character itself.
                    Player.m_localPlayer.m_canSwim = false;
                    Camera.main.GetComponent<GameCamera>().m_minWaterDistance = this.m_waterDistance;
            }
        }

        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);

            if (!this.onSurface)
            {
                this.diveTimer += dt;
                // On the switch to the surface phase, this frame's dt already counts toward
                // surfaceTimer.
                if (this.diveTimer >= this.diveTime)
                {
                    if (m_character as Player)
                    {
                        Player.m_localPlayer.m_canSwim = true;
                        Camera.main.GetComponent<GameCamera>().m_minWaterDistance = 0.3f;
                    }
                    this.onSurface = true;
                    this.surfaceTimer += dt;
                }
            }
            else if (this.onSurface)
            {
                this.surfaceTimer += dt;
                // Once the surface period has passed, both timers reset and diving resumes with
                // swimming disabled again.
                if (this.surfaceTimer >= this.m_surfaceDuration )
                {
                    this.diveTimer = 0f;
                    this.onSurface = false;
                    this.surfaceTimer = 0f;
                    if (m_character as Player)
                    {
                        Player.m_localPlayer.m_canSwim = false;
                        Camera.main.GetComponent<GameCamera>().m_minWaterDistance = this.m_waterDistance;
                    }
                }
            }
        }

        public override void Stop()
        {
            if (m_character as Player)
            {
                Player.m_localPlayer.m_canSwim = true;
                Camera.main.GetComponent<GameCamera>().m_minWaterDistance = 0.3f;
            }

            base.Stop();
        }

        public override void ModifySpeed(float baseSpeed, ref float speed)
        {
            // While swimming, only half the modifier applies. With base 5 and -0.5: swimming gives
            // 5-1.25=3.75, otherwise 5-2.5=2.5. The result is clamped at 0.
            if (this.m_character.IsSwimming())
            {
                speed += baseSpeed * this.speedModifier * 0.5f;
            }
            else
            {
                speed += baseSpeed * this.speedModifier;
            }
            if (speed < 0.0f)
            {
                speed = 0.0f;
            }
        }

        public override void ModifyWalkVelocity(ref Vector3 vel)
        {
            // Caps downward speed only, so sinking slows but rising is untouched. With sinkSpeed
            // 1.4, vel.y -3 becomes -1.4. A sinkSpeed of 0 disables the cap.
            if (this.sinkSpeed > 0.0 && vel.y < -this.sinkSpeed)
            {
                vel.y = -this.sinkSpeed;
            }
        }

        public override void ModifyFallDamage(float baseDamage, ref float damage)
        {
            // Scales the damage by the multiplier relative to 1: with damageReduction 0.9 and base
            // 100, damage drops by 10. Values above 1 raise it.
            damage += baseDamage * (this.damageReduction - 1f);
            if (damage < 0.0f)
            {
                damage = 0.0f;
            }
        }

        public override string GetTooltipString()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            if (this.m_tooltip.Length > 0)
                stringBuilder.AppendFormat("{0}\n", this.m_tooltip);
            // Only values that differ from their neutral default get a tooltip line.
            if (this.m_diveDuration != 0)
                stringBuilder.AppendFormat("<color=#8dccff>  $se_diveduration_ah:</color> <color=orange>{0}m</color>\n", (this.m_diveDuration/60).ToString());
            if (this.m_surfaceDuration != 0)
                stringBuilder.AppendFormat("<color=#8dccff>  $se_surfaceduration_ah:</color> <color=orange>{0}m</color>\n", (this.m_surfaceDuration/60).ToString());
            if (this.m_sinkDamageModifier != 1.0)
                stringBuilder.AppendFormat("<color=#8dccff>  $se_divedamage_ah:</color> <color=orange>{0}%</color>\n", ((this.m_sinkDamageModifier - 1f) * 100f).ToString("+0;-0"));
            if (this.m_dropSpeed != 0.0)
                stringBuilder.AppendFormat("<color=#8dccff>  $se_limitdivespeed_ah:</color> <color=orange>{0}m/s</color>\n", this.m_dropSpeed.ToString("0"));
            if (this.m_movementSpeedModifier != 0.0)
                stringBuilder.AppendFormat("<color=#8dccff>  $item_movement_modifier:</color> <color=orange>{0}%</color>\n", (this.m_movementSpeedModifier * 100f).ToString("+0;-0"));
            return stringBuilder.ToString();
        }
    }
}
