/*
 * A diving status effect that turns off swimming for the local player and lowers the main camera's
 * minimum water distance, then alternates dive and surface phases until it stops. Setup works out
 * the dive time, sink speed cap, fall damage factor and speed modifier, optionally adding
 * dive-skill bonuses. UpdateStatusEffect switches phases on two timers, and Stop restores swimming
 * and the camera.
 */
using System.Text;
using UnityEngine;

namespace DalvoRa;

//---SE_Diving_HS---
public class SE_Diving_HS : StatusEffect
{
    /// <summary>
    /// Seconds; the tooltip shows it in minutes.
    /// </summary>
    public float m_diveDuration = 600f;
    public float m_surfaceDuration = 120f;
    public float m_dropSpeed = 1f;
    public float m_movementSpeedModifier = -0.5f;
    /// <summary>
    /// Fall damage factor; 1 leaves damage unchanged.
    /// </summary>
    public float m_sinkDamageModifier = 1f;

    [Header("__Diving__")]
    public Skills.SkillType m_diveSkill;
    public bool m_useDiveSkillLevel;

    private float skillLevel;
    private float diveTimer;
    private float diveTime;
    private float dropSpeed;
    private float surfaceTimer;
    private bool onSurface;
    private float sinkSpeed;
    private float damageReductionFromSkill;
    private float damageReduction;
    private float speedModifier;

    private string m_prefabNameOfThisScriptableObject;
    [Header("Logging")]
    public bool m_enableLogging;

    [Header("Camera Settings")]
    public float m_waterDistance = -45f;
    [Header("Tooltips")]
    public bool m_autoTooltip = true;

    //---OnEnable---
    public void OnEnable()
    {
        m_prefabNameOfThisScriptableObject = name.ToString() ?? "";
        if (m_autoTooltip)
        {
            m_tooltip = "$effect_effects_ah";
        }
    }
    
    //---Class Overrides---
    //-Can Add
    public override bool CanAdd(Character character)
    {
        //-Stops from getting around duration being over and over triggering on same character
        if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject)) {
            if(m_enableLogging) {Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);}
            return false;
        }
        return base.CanAdd(character);
    }

    //--Setup
    public override void Setup(Character character)
    {
        base.Setup(character);
        if (m_useDiveSkillLevel)
        {
            // With skill 20: dive time 600 + 1200 = 1800 s, sink cap 1 + 0.8 = 1.8, fall factor 1
            // − 0.2 = 0.8, speed −0.5 + 0.1 = −0.4. Dive time, sink cap and fall factor are
            // written back to the public fields that the tooltip reads; the speed bonus is not.
            skillLevel = m_character.GetSkillLevel(m_diveSkill);
            diveTime = m_diveDuration + skillLevel * 60f;
            m_diveDuration = diveTime;
            dropSpeed = 0.04f * skillLevel;
            sinkSpeed = m_dropSpeed + dropSpeed;
            m_dropSpeed = sinkSpeed;
            damageReductionFromSkill = 0.01f * skillLevel;
            damageReduction = m_sinkDamageModifier - damageReductionFromSkill;
            m_sinkDamageModifier = damageReduction;
            speedModifier = m_movementSpeedModifier + 0.005f * skillLevel;
        }
        else
        {
            diveTime = m_diveDuration;
            sinkSpeed = m_dropSpeed;
            damageReduction = m_sinkDamageModifier;
            speedModifier = m_movementSpeedModifier;
        }
        // The first dive phase begins as soon as the effect is set up.
        Player.m_localPlayer.m_canSwim = false;
        Camera.main.GetComponent<GameCamera>().m_minWaterDistance = m_waterDistance;
        onSurface = false;
    }
    //-Update
    public override void UpdateStatusEffect(float dt)
    {
        base.UpdateStatusEffect(dt);
        if (!onSurface)
        {
            diveTimer += dt;
            // Reaching the dive time starts the surface phase, which counts this frame's dt toward
            // the surface time.
            if (diveTimer >= diveTime)
            {
                Player.m_localPlayer.m_canSwim = true;
                Camera.main.GetComponent<GameCamera>().m_minWaterDistance = 0.3f;
                onSurface = true;
                surfaceTimer += dt;
            }
        }
        else if (onSurface)
        {
            surfaceTimer += dt;
            // After the surface time the timers reset and a new dive phase begins.
            if (surfaceTimer >= m_surfaceDuration)
            {
                diveTimer = 0f;
                onSurface = false;
                surfaceTimer = 0f;
                Player.m_localPlayer.m_canSwim = false;
                Camera.main.GetComponent<GameCamera>().m_minWaterDistance = m_waterDistance;
            }
        }
    }
    //-Stop
    public override void Stop()
    {
        Player.m_localPlayer.m_canSwim = true;
        Camera.main.GetComponent<GameCamera>().m_minWaterDistance = 0.3f;
        base.Stop();
    }
    //-Movement Speed
    public override void ModifySpeed(float baseSpeed, ref float speed)
    {
        if (m_character.IsSwimming())
        {
            speed += baseSpeed * speedModifier * 0.5f;
        }
        else
        {
            speed += baseSpeed * speedModifier;

        }

        if (speed < 0f)
        {
            speed = 0f;
        }
    }
    //-Sinking
    public override void ModifyWalkVelocity(ref Vector3 vel)
    {
        // Caps the downward speed at the sink speed: with 1.8, a fall at −3 becomes −1.8; a cap of
        // zero or below leaves velocity alone.
        if (sinkSpeed > 0 && vel.y < 0f - sinkSpeed)
        {
            vel.y = 0f - sinkSpeed;
        }
    }
    //-Damage Modifier
    public override void ModifyFallDamage(float baseDamage, ref float damage)
    {
        // Adds baseDamage × (factor − 1): factor 0.8 on 50 base damage removes 10; the result
        // never goes below zero.
        damage += baseDamage * (damageReduction - 1f);
        if (damage < 0f)
        {
            damage = 0f;
        }
    }
    
    //---Custom String
    public override string GetTooltipString()
    {
        var stringBuilder = new StringBuilder(256);
        if (m_tooltip.Length > 0)
        {
            stringBuilder.AppendFormat("{0}\n", m_tooltip);
        }
        if (m_diveDuration != 0f)
        {
            // Shown in minutes, so 1800 s reads 30m.
            stringBuilder.AppendFormat("<color=#8dccff>  $se_diveduration_ah:</color> <color=orange>{0}m</color>\n", (m_diveDuration / 60f).ToString());
        }
        if (m_surfaceDuration != 0f)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_surfaceduration_ah:</color> <color=orange>{0}m</color>\n", (m_surfaceDuration / 60f).ToString());
        }
        if (m_sinkDamageModifier != 1f)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $se_divedamage_ah:</color> <color=orange>{0}%</color>\n", ((m_sinkDamageModifier - 1f) * 100f).ToString("+0;-0"));
        }
        if (m_dropSpeed != 0f)
        {
            // The "0" format rounds to whole numbers, so 1.8 reads 2m/s.
            stringBuilder.AppendFormat("<color=#8dccff>  $se_limitdivespeed_ah:</color> <color=orange>{0}m/s</color>\n", m_dropSpeed.ToString("0"));
        }
        if (m_movementSpeedModifier != 0f)
        {
            stringBuilder.AppendFormat("<color=#8dccff>  $item_movement_modifier:</color> <color=orange>{0}%</color>\n", (m_movementSpeedModifier * 100f).ToString("+0;-0"));
        }
        return stringBuilder.ToString();
    }
}
