/*
 * Runs a four-stage boss fight as a status effect placed on a boss character. UpdateStatusEffect
 * adds up frame time and, once per m_checkHealthInterval, reads the boss's health fraction and
 * compares it with the threshold of the stage that iStageCount points at. When health is at or
 * below that threshold, the stage shows its message, swaps the icon, replaces the previous stage's
 * status effect with its own, spawns its monster wave and boss effects, and advances the counter.
 * Each spawned object gets a BossStage_Object_HS carrying m_uniqueID, plus optional heal flags or
 * a timed destruction. After stage four, the same periodic check waits until the effect's
 * remaining time is within fEndCounter, can doom the boss, and sets m_isDone so IsDone ends the
 * effect.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using System;
using System.Linq;
using UnityEngine;
using static AssemblyUtils.GeneralUtils_Perms_HS;


namespace DalvoRa
{
    /// <summary>
    /// One status effect whose private fields (timer, stage cursor, force rolls, done flag) hold
    /// the progress of a fight. Because the cursor only moves forward by one, each of the four
    /// stage cases can run at most once for this instance.
    /// </summary>
    public class BossStage_Controller_HS : StatusEffect
    {
        /// <summary>
        /// m_uniqueID below is copied into m_spawnedUniqueID on every creature and boss effect that
        /// any stage spawns. This ties them to this controller's configuration.
        /// </summary>
        [Header("__Boss Stage Controller__")]

        public int m_uniqueID;

        /// <summary>
        /// Shown centre-screen only in the end phase, only when the boss-killing option is on and
        /// the character is not a Player. An empty string suppresses it.
        /// </summary>
        public string m_youLostMessage;

        /// <summary>
        /// Seconds between health checks. The whole stage machine runs only on these ticks, so with
        /// the default 60 a stage can start up to a minute after its threshold is crossed. At most
        /// one stage starts per tick.
        /// </summary>
        public float m_checkHealthInterval = 60f;

        /// <summary>
        /// When true, the end phase gives a non-player boss that this peer owns a
        /// CharacterTimedDestruction whose timeout is fEndCounter seconds.
        /// </summary>
        public bool m_killBossAtEndOfTimer;

        /// <summary>
        /// When true, every creature and boss effect spawned by any stage gets a fixed 60-second
        /// timed destruction. Objects with MonsterAI get CharacterTimedDestruction; anything else
        /// gets TimedDestruction.
        /// </summary>
        public bool m_removeAddsAtEndOfTimer;

        /// <summary>
        /// Stage one's message is skipped when empty. Its icon replaces m_icon, and
        /// m_firstStatusEffect is added to the boss by stable name hash; stage two later removes
        /// it.
        /// </summary>
        [Header("Stage One")]

        public string m_stageOneStartMessage;
        public Sprite m_stageOneIcon;
        /// <summary>
        /// Needed from stage one onward: stage one adds it by its name, and stage two reads that
        /// name again to find and remove it.
        /// </summary>
        public StatusEffect m_firstStatusEffect;

        /// <summary>
        /// Health fraction, compared with GetHealthPercentage, at or below which stage one fires.
        /// The default 0.8 means the boss has lost a fifth of its health.
        /// </summary>
        public float m_firstHealthPercent = 0.8f;

        /// <summary>
        /// m_enableFirstWave gates the whole creature loop of stage one; when false, only the
        /// message, icon, status effect and boss effects can happen.
        /// </summary>
        [Header("Stage One - Monster Wave")]

        public bool m_enableFirstWave;

        /// <summary>
        /// Prefab instantiated once per wave member in stage one; it must be assigned whenever the
        /// wave is enabled.
        /// </summary>
        public GameObject m_firstWaveMonster;

        /// <summary>
        /// Lower bound of the wave size, inclusive, because the roll uses Random.Range(min, max +
        /// 1).
        /// </summary>
        public int m_firstWaveMinToSpawn;

        /// <summary>
        /// Upper bound, inclusive through the + 1 in the roll. Example: 2 and 4 give 2, 3 or 4
        /// creatures; equal bounds give exactly that many; 0 and 0 give none.
        /// </summary>
        public int m_firstWaveMaxToSpawn;

        /// <summary>
        /// Radius of the disc around the boss's position in which each creature is placed. A radius
        /// of 0 stacks every creature at the boss's x and z.
        /// </summary>
        public float m_firstWaveSpawnRadius;

        /// <summary>
        /// When true, the y of each spawn point is replaced by the height found by
        /// ZoneSystem.GetSolidHeight before the offset is added. When false, the boss's own y is
        /// kept.
        /// </summary>
        public bool m_firstWaveSnapToTerrain;

        /// <summary>
        /// Added to y after any terrain snap. Example: ground at 30 and an offset of 0.5 give a
        /// spawn y of 30.5; with no snap and the boss at y 20, the same offset gives 20.5.
        /// </summary>
        public float m_firstWaveSpawnGroundOffset;

        /// <summary>
        /// Boss effects are separate from the wave: they are placed at the boss's height with no
        /// terrain snap and no ground offset.
        /// </summary>
        [Header("Stage One - Boss Effect")]

        public bool m_enableFirstBossEffect;

        /// <summary>
        /// Object instantiated around the boss in stage one. If it has a Rigidbody, it gets a
        /// single push at spawn time, chosen by the flags below.
        /// </summary>
        public GameObject m_firstBossEffect;

        /// <summary>
        /// Radius of the disc around the boss in which each stage-one effect is placed; the disc is
        /// flat at the boss's y.
        /// </summary>
        public float m_firstBossEffectRadius;

        /// <summary>
        /// Inclusive lower bound of the number of stage-one effects, rolled once when the stage
        /// starts.
        /// </summary>
        public int m_firstBossEffectMinAmount;
        /// <summary>
        /// Inclusive upper bound. Example: 1 and 3 spawn 1, 2 or 3 effects.
        /// </summary>
        public int m_firstBossEffectMaxAmount;

        /// <summary>
        /// Used only when the manual vector is off: each effect gets an impulse along the direction
        /// from its spawn point to the boss.
        /// </summary>
        public bool m_firstBossEffectMoveTowardBoss;

        /// <summary>
        /// Only sets m_healsBoss on the effect's BossStage_Object_HS; what healing means is up to
        /// that component.
        /// </summary>
        public bool m_firstBossEffectHealsBoss;
        /// <summary>
        /// Read only inside the healing branch, so this flag does nothing unless
        /// m_firstBossEffectHealsBoss is also true. When both are set, m_killSelf is raised on the
        /// effect.
        /// </summary>
        public bool m_destroyFirstBossEffectAfterHealingBoss;

        /// <summary>
        /// Gives each effect a random yaw at spawn. If neither the manual vector nor the
        /// toward-boss push applies, it also gives a world-forward impulse.
        /// </summary>
        public bool m_firstBossEffectRandomStartMovement;

        [Header("Stage One - Boss Effect - Manual Settings")]

        public int m_firstBossEffectForcePowerMin = 1;

        /// <summary>
        /// Inclusive upper bound through the + 1 in the roll; the defaults give a power of 1 to 5.
        /// </summary>
        public int m_firstBossEffectForcePowerMax = 5;

        /// <summary>
        /// When true, this push wins over both the toward-boss and the random-forward push.
        /// </summary>
        public bool m_manuallySetFirstBossEffectVector3;

        /// <summary>
        /// Multiplied by the force power and Time.fixedDeltaTime, then applied once with
        /// ForceMode.Force when the effect spawns.
        /// </summary>
        public Vector3 m_firstBossEffectAddForceVector3;

        /// <summary>
        /// Stage two first removes stage one's effect if the boss still has it, then adds
        /// m_secondStatusEffect and switches to the stage-two icon.
        /// </summary>
        [Header("Stage Two")]

        public string m_stageTwoStartMessage;
        public Sprite m_stageTwoIcon;
        /// <summary>
        /// Stage two adds it by name and stage three removes it by the same name, so it should be
        /// assigned for both.
        /// </summary>
        public StatusEffect m_secondStatusEffect;

        /// <summary>
        /// Checked only after stage one has run. The default 0.6 fires once the boss is at 60
        /// percent or lower at a check.
        /// </summary>
        public float m_secondHealthPercent = 0.6f;

        /// <summary>
        /// Same shape as stage one's wave, read only inside the stage-two case.
        /// </summary>
        [Header("Stage Two - Monster Wave")]

        public bool m_enableSecondWave;

        /// <summary>
        /// Prefab for each stage-two wave member.
        /// </summary>
        public GameObject m_secondWaveMonster;

        /// <summary>
        /// Inclusive lower count bound for stage two.
        /// </summary>
        public int m_secondWaveMinToSpawn;

        /// <summary>
        /// Inclusive upper count bound; for example 3 and 3 spawn exactly three.
        /// </summary>
        public int m_secondWaveMaxToSpawn;

        /// <summary>
        /// Disc radius around the boss for stage-two creatures.
        /// </summary>
        public float m_secondWaveSpawnRadius;

        /// <summary>
        /// Replaces y with the solid ground height for stage-two creatures.
        /// </summary>
        public bool m_secondWaveSnapToTerrain;

        /// <summary>
        /// Vertical offset applied after the optional snap in stage two.
        /// </summary>
        public float m_secondWaveSpawnGroundOffset;

        /// <summary>
        /// Stage-two effects, placed flat at the boss's height like stage one's.
        /// </summary>
        [Header("Stage Two - Boss Effect")]

        public bool m_enableSecondBossEffect;

        /// <summary>
        /// Instantiated iBossEffectAmount times when stage two starts.
        /// </summary>
        public GameObject m_secondBossEffect;

        /// <summary>
        /// Placement radius for stage-two effects.
        /// </summary>
        public float m_secondBossEffectRadius;

        /// <summary>
        /// Inclusive lower count bound for stage-two effects.
        /// </summary>
        public int m_secondBossEffectMinAmount;
        /// <summary>
        /// Inclusive upper count bound for stage-two effects.
        /// </summary>
        public int m_secondBossEffectMaxAmount;

        /// <summary>
        /// Impulse toward the boss, used when the manual vector is off.
        /// </summary>
        public bool m_secondBossEffectMoveTowardBoss;

        /// <summary>
        /// Random yaw at spawn; also the last-resort forward impulse.
        /// </summary>
        public bool m_secondBossEffectRandomStartMovement;

        /// <summary>
        /// Marks stage-two effects with m_healsBoss.
        /// </summary>
        public bool m_secondBossEffectHealsBoss;
        /// <summary>
        /// Takes effect only together with the healing flag above, adding m_killSelf.
        /// </summary>
        public bool m_destroySecondBossEffectAfterHealingBoss;

        /// <summary>
        /// The force roll for stage two happens when the stage starts and lasts for all of its
        /// effects.
        /// </summary>
        [Header("Stage Two - Boss Effect - Manual Settings")]

        public int m_secondBossEffectForcePowerMin = 1;

        /// <summary>
        /// Inclusive upper bound of stage two's force power.
        /// </summary>
        public int m_secondBossEffectForcePowerMax = 5;

        /// <summary>
        /// Gives the manual vector priority over the other two pushes in stage two.
        /// </summary>
        public bool m_manuallySetSecondBossEffectVector3;

        /// <summary>
        /// Scaled by power and the fixed step, then applied once with ForceMode.Force.
        /// </summary>
        public Vector3 m_secondBossEffectAddForceVector3;

        /// <summary>
        /// Stage three swaps out stage two's effect for m_thirdStatusEffect and shows its icon.
        /// </summary>
        [Header("Stage Three")]

        public string m_stageThreeStartMessage;
        public Sprite m_stageThreeIcon;
        /// <summary>
        /// Added by stage three and removed by stage four.
        /// </summary>
        public StatusEffect m_thirdStatusEffect;

        /// <summary>
        /// The default 0.4 fires at 40 percent health or lower, and only once stage two is done.
        /// </summary>
        public float m_thirdHealthPercent = 0.4f;

        /// <summary>
        /// Stage-three wave, enabled by the flag below.
        /// </summary>
        [Header("Stage Three - Monster Wave")]

        public bool m_enableThirdWave;

        /// <summary>
        /// Prefab for each stage-three wave member.
        /// </summary>
        public GameObject m_thirdWaveMonster;

        /// <summary>
        /// Inclusive lower count bound for stage three.
        /// </summary>
        public int m_thirdWaveMinToSpawn;

        /// <summary>
        /// Inclusive upper count bound for stage three.
        /// </summary>
        public int m_thirdWaveMaxToSpawn;

        /// <summary>
        /// Disc radius for stage-three creatures.
        /// </summary>
        public float m_thirdWaveSpawnRadius;

        /// <summary>
        /// Ground snap for stage-three creatures.
        /// </summary>
        public bool m_thirdWaveSnapToTerrain;

        /// <summary>
        /// Height offset after any snap in stage three.
        /// </summary>
        public float m_thirdWaveSpawnGroundOffset;

        /// <summary>
        /// Stage-three effects.
        /// </summary>
        [Header("Stage Three - Boss Effect")]

        public bool m_enableThirdBossEffect;

        /// <summary>
        /// Instantiated once per rolled effect when stage three starts.
        /// </summary>
        public GameObject m_thirdBossEffect;

        /// <summary>
        /// Placement radius for stage-three effects.
        /// </summary>
        public float m_thirdBossEffectRadius;

        /// <summary>
        /// Inclusive lower count bound for stage-three effects.
        /// </summary>
        public int m_thirdBossEffectMinAmount;
        /// <summary>
        /// Inclusive upper count bound for stage-three effects.
        /// </summary>
        public int m_thirdBossEffectMaxAmount;

        /// <summary>
        /// Toward-boss impulse for stage three when no manual vector is set.
        /// </summary>
        public bool m_thirdBossEffectMoveTowardBoss;

        /// <summary>
        /// Random yaw, and the fallback forward impulse, for stage three.
        /// </summary>
        public bool m_thirdBossEffectRandomStartMovement;

        /// <summary>
        /// Marks stage-three effects as healers.
        /// </summary>
        public bool m_thirdBossEffectHealsBoss;
        /// <summary>
        /// Needs the healing flag above to do anything.
        /// </summary>
        public bool m_destroyThirdBossEffectAfterHealingBoss;

        /// <summary>
        /// Stage three's force power is rolled once per stage start.
        /// </summary>
        [Header("Stage Three - Boss Effect - Manual Settings")]

        public int m_thirdBossEffectForcePowerMin = 1;

        /// <summary>
        /// Inclusive upper bound of the stage-three power.
        /// </summary>
        public int m_thirdBossEffectForcePowerMax = 5;

        /// <summary>
        /// Gives the manual push priority in stage three.
        /// </summary>
        public bool m_manuallySetThirdBossEffectVector3;

        /// <summary>
        /// Stage-three manual vector, applied once per effect.
        /// </summary>
        public Vector3 m_thirdBossEffectAddForceVector3;

        /// <summary>
        /// Stage four removes stage three's effect, adds m_fourthStatusEffect and switches to the
        /// last icon.
        /// </summary>
        [Header("Stage Four")]

        public string m_stageFourStartMessage;
        public Sprite m_stageFourIcon;
        /// <summary>
        /// Added by stage four; the end phase does not touch it.
        /// </summary>
        public StatusEffect m_fourthStatusEffect;

        /// <summary>
        /// The default 0.2 fires at 20 percent health or lower, after stage three has run.
        /// </summary>
        public float m_fourthHealthPercent = 0.2f;

        /// <summary>
        /// Last wave of the fight.
        /// </summary>
        [Header("Stage Four - Monster Wave")]

        public bool m_enableFourthWave;

        /// <summary>
        /// Prefab for each stage-four wave member.
        /// </summary>
        public GameObject m_fourthWaveMonster;

        /// <summary>
        /// Inclusive lower count bound for stage four.
        /// </summary>
        public int m_fourthWaveMinToSpawn;

        /// <summary>
        /// Inclusive upper count bound for stage four.
        /// </summary>
        public int m_fourthWaveMaxToSpawn;

        /// <summary>
        /// Disc radius for stage-four creatures.
        /// </summary>
        public float m_fourthWaveSpawnRadius;

        /// <summary>
        /// Ground snap for stage-four creatures.
        /// </summary>
        public bool m_fourthWaveSnapToTerrain;

        /// <summary>
        /// Height offset after any snap in stage four.
        /// </summary>
        public float m_fourthWaveSpawnGroundOffset;

        /// <summary>
        /// Last set of boss effects.
        /// </summary>
        [Header("Stage Four - Boss Effect")]

        public bool m_enableFourthBossEffect;

        /// <summary>
        /// Instantiated once per rolled effect when stage four starts.
        /// </summary>
        public GameObject m_fourthBossEffect;

        /// <summary>
        /// Placement radius for stage-four effects.
        /// </summary>
        public float m_fourthBossEffectRadius;

        /// <summary>
        /// Inclusive lower count bound for stage-four effects.
        /// </summary>
        public int m_fourthBossEffectMinAmount;
        /// <summary>
        /// Inclusive upper count bound for stage-four effects.
        /// </summary>
        public int m_fourthBossEffectMaxAmount;

        /// <summary>
        /// Toward-boss impulse for stage four.
        /// </summary>
        public bool m_fourthBossEffectMoveTowardBoss;

        /// <summary>
        /// Random yaw and fallback forward impulse for stage four.
        /// </summary>
        public bool m_fourthBossEffectRandomStartMovement;

        /// <summary>
        /// Marks stage-four effects as healers.
        /// </summary>
        public bool m_fourthBossEffectHealsBoss;
        /// <summary>
        /// Works only together with the stage-four healing flag.
        /// </summary>
        public bool m_destroyFourthBossEffectAfterHealingBoss;

        /// <summary>
        /// Stage four's power is rolled once per stage start.
        /// </summary>
        [Header("Stage Four - Boss Effect - Manual Settings")]

        public int m_fourthBossEffectForcePowerMin = 1;

        /// <summary>
        /// Inclusive upper bound of the stage-four power.
        /// </summary>
        public int m_fourthBossEffectForcePowerMax = 5;

        /// <summary>
        /// Manual push priority for stage four.
        /// </summary>
        public bool m_manuallySetFourthBossEffectVector3;

        /// <summary>
        /// Stage-four manual vector.
        /// </summary>
        public Vector3 m_fourthBossEffectAddForceVector3;

        /// <summary>
        /// Passed as the third argument to every GetSolidHeight call in the four wave loops; it
        /// goes unused unless some wave snaps to terrain.
        /// </summary>
        public int m_getSolidHeightMargin = 1000;

        /// <summary>
        /// Played at the position and rotation of each spawned wave creature; boss effects do not
        /// trigger it.
        /// </summary>
        public EffectList m_spawnEffect = new EffectList();

        /// <summary>
        /// m_alertSpawnedCreatures below calls BaseAI.Alert on wave creatures that have a BaseAI.
        /// The boss-effect loops do not alert anything.
        /// </summary>
        [Header("Shared Settings")]

        public bool m_alertSpawnedCreatures;

        /// <summary>
        /// Seconds since the last health check; it is set back to zero whenever it passes
        /// m_checkHealthInterval.
        /// </summary>
        private float m_addTimer;

        /// <summary>
        /// Health fraction captured at the latest check; every case guard compares against this one
        /// value.
        /// </summary>
        private float m_HealthPercent;

        /// <summary>
        /// Stable hash of the current stage's effect name, written just before that effect is
        /// added.
        /// </summary>
        private int m_statusEffectHash;

        /// <summary>
        /// Hash of the previous stage's effect name, computed only when that effect is found and
        /// about to be removed.
        /// </summary>
        private int m_removeStatusEffectHash;

        /// <summary>
        /// Stage cursor. Values 0 to 3 select the next stage to try, and 4 means all stages have
        /// run so only the end phase remains. It only ever increases, by one per stage.
        /// </summary>
        private int iStageCount = 0;

        /// <summary>
        /// Scratch position shared by all spawn loops. It is rewritten for every spawned object, so
        /// no value survives between objects.
        /// </summary>
        private Vector3 vSpawnPoint;

        /// <summary>
        /// Rotation for the next boss effect, chosen again for each effect.
        /// </summary>
        private Quaternion quaternion;

        /// <summary>
        /// Seconds used twice: as the remaining-time window that opens the end phase, and as the
        /// timeout given to the doomed boss.
        /// </summary>
        private readonly float fEndCounter = 60f;

        /// <summary>
        /// Set from the asset's name in OnEnable. CanAdd checks the character for an effect with
        /// this name to refuse a second copy.
        /// </summary>
        public string m_prefabNameOfThisScriptableObject;

        /// <summary>
        /// Stage-one force roll, read only during stage one's boss-effect loop.
        /// </summary>
        private int iForcePowerFirstEffect;

        /// <summary>
        /// Stage-two force roll, read only during stage two's boss-effect loop.
        /// </summary>
        private int iForcePowerSecondEffect;

        /// <summary>
        /// Stage-three force roll.
        /// </summary>
        private int iForcePowerThirdEffect;

        /// <summary>
        /// Stage-four force roll.
        /// </summary>
        private int iForcePowerFourthEffect;

        /// <summary>
        /// Name of the previous stage's effect, used to test whether the boss still carries it.
        /// </summary>
        private string sStatusEffect;

        /// <summary>
        /// Raised by the end phase; from then on IsDone reports true.
        /// </summary>
        private bool m_isDone;

        /// <summary>
        /// The boss's network view, fetched only in the end phase so ownership can be claimed
        /// before destruction is attached.
        /// </summary>
        private ZNetView m_nview;

        /// <summary>
        /// Captures the asset name whenever Unity enables the object. CanAdd depends on that name,
        /// so the effect must have been enabled before it is offered to a character.
        /// </summary>
        public void OnEnable()
        {
            // Reference the name of the prefab associated with this Scriptable Object. The following MUST be set when this Scriptable Object is referenced by other parts of your code.

            m_prefabNameOfThisScriptableObject = name.ToString() ?? "";

        }
        /// <summary>
        /// Refuses the effect if the character already carries one with this name, or if its
        /// Humanoid is not flagged m_boss. Otherwise the base class decides.
        /// </summary>
        public override bool CanAdd(Character character)
        {
            // Character is checking to see if this effect already exists.

            if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
                return false;

            // We can only add this effect to a character if it is a boss.

            if (!character.GetComponent<Humanoid>().m_boss)
            {
                return false;
            }
            // Both custom checks passed, so the base class's own rules have the final say.
            return base.CanAdd(character);


        }
        // On Setup with character (client and server).

        public override void Setup(Character character)
        {
            // Nothing beyond the base setup; fight progress starts from the field initialisers,
            // with the cursor at 0 and the timer at 0.
            base.Setup(character);
        }

        // On Update Status Effect (Called once on client and server)

        public override void UpdateStatusEffect(float dt)
        {
            // The base update runs before the stage logic, so the base class's per-frame work is
            // done first each frame.
            base.UpdateStatusEffect(dt);

            // Adds up frame time; the stage logic below runs only once this exceeds the interval.
            // At 60 frames per second with the default 60, about 3600 frames pass between checks.
            m_addTimer += dt;

            // The test is strictly greater. With an interval of 60 and steps of 0.5, the check
            // fires when the timer reaches 60.5, not 60.
            if (m_addTimer > m_checkHealthInterval)
            {
                // Read once per check so every case guard below sees the same value.
                m_HealthPercent = m_character.GetHealthPercentage();

                // Starts the check at the boss's position; any spawn loop then overwrites it with
                // its own points.
                vSpawnPoint = m_character.transform.position;

                // Reset before the stage work, so the next check comes a full interval later
                // whether or not any case matches.
                m_addTimer = 0f;

                // The case label is the stage cursor and each guard adds the health test. If the
                // guard fails, nothing happens and the same stage is retried next check. With
                // defaults, health falling from 1.0 to 0.5 in one interval fires stage one at the
                // next check and stage two one interval later, because the cursor moves by one per
                // check.
                switch (iStageCount)
                {

                    // Stage One
                    case 0 when m_HealthPercent <= m_firstHealthPercent:
                        {
                            // Start message.
                            if (m_stageOneStartMessage != "")
                            {
                                // Centre-screen message through MessageHud on the peer running
                                // this update.
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageOneStartMessage);
                            }
                            // Setting the Status Effect icon.
                            m_icon = m_stageOneIcon;

                            // Hashing the status effect from the public variable.
                            m_statusEffectHash = m_firstStatusEffect.name.GetStableHashCode();
                            // Adding the Status Effect.
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);

                            // Force power needs to be set once.
                            iForcePowerFirstEffect = UnityEngine.Random.Range(m_firstBossEffectForcePowerMin, m_firstBossEffectForcePowerMax + 1);

                            // Monster/Creature wave.
                            if (m_enableFirstWave)
                            {
                                //---------------------------------------------------------------------------------
                                // Monster/Creature wave code. Start.
                                int iWaveAmount = UnityEngine.Random.Range(m_firstWaveMinToSpawn, m_firstWaveMaxToSpawn + 1);

                                // One creature per pass, each at a freshly sampled point; if the
                                // roll gave 0, the body never runs.
                                for (int iWave = 0; iWave < iWaveAmount; iWave++)
                                {
                                    // Spawn monsters/creatures in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // insideUnitCircle gives a point in the unit disc, scaled here
                                    // by the radius. Example: radius 10 and a sample of (0.3,
                                    // -0.5) give (3, -5).
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_firstWaveSpawnRadius;

                                    // The 2D sample maps onto x and z and keeps the boss's height.
                                    // A boss at (100, 20, 50) with (3, -5) gives a spawn point of
                                    // (103, 20, 45).
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);
                                    // Set ground spawn point logic a bit different here. https://github.com/Valheim-Modding/Wiki/wiki/ZoneSystem

                                    if (m_firstWaveSnapToTerrain)
                                    {
                                        // Asks ZoneSystem for the solid height at the point's x
                                        // and z, passing the shared margin field.
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        // The found height replaces y, so the creature lands on
                                        // the surface rather than at the boss's height.
                                        vSpawnPoint.y = height;
                                    }

                                    // The offset is applied whether or not snapping ran.
                                    vSpawnPoint.y += m_firstWaveSpawnGroundOffset;

                                    // Each creature starts with identity rotation at the computed
                                    // point.
                                    var gameObjectCreature = Instantiate(m_firstWaveMonster, vSpawnPoint, Quaternion.identity);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Creature.
                                    gameObjectCreature.AddComponent(typeof(BossStage_Object_HS));
                                    // Links the creature to this controller through the shared ID,
                                    // on the component added just above.
                                    gameObjectCreature.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Monster Adds.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // MonsterAI decides which destroyer fits. Characters with
                                        // AI get CharacterTimedDestruction, anything else gets
                                        // TimedDestruction.
                                        MonsterAI monster = gameObjectCreature.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectCreature.AddComponent(typeof(CharacterTimedDestruction));
                                            // Setting min and max to the same value makes the
                                            // timeout exactly 60 seconds instead of a random span.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            // Trigger starts the countdown right away rather than
                                            // waiting for the component's own start.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            // Non-AI spawns use the plain TimedDestruction with
                                            // the same 60-second span.
                                            gameObjectCreature.AddComponent(typeof(TimedDestruction));
                                            gameObjectCreature.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            // Starts that countdown immediately.
                                            gameObjectCreature.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Find the component of the projectile attached to the game object.
                                    Projectile projectile = gameObjectCreature.GetComponent<Projectile>();
                                    // A spawned object that is a projectile is set up with the
                                    // boss as owner and zero velocity.
                                    if (projectile)
                                    {
                                        projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    // Only objects with a BaseAI can be alerted.
                                    BaseAI bai = gameObjectCreature.GetComponent<BaseAI>();
                                    if (bai)
                                    {
                                        // Shared setting, so every stage's wave behaves the same
                                        // here.
                                        if (m_alertSpawnedCreatures)
                                        {
                                            // Alerts the creature as soon as it spawns.
                                            bai.Alert();
                                        }
                                    }

                                    // Adding spawn effect. https://github.com/Valheim-Modding/Wiki/wiki/ItemRecipeDatabase#add-effects-to-a-character-spawn

                                    m_spawnEffect.Create(gameObjectCreature.transform.position, gameObjectCreature.transform.rotation, null, 1f, -1);

                                }
                                // Monster/Creature wave code. End.
                                //---------------------------------------------------------------------------------

                            }
                            //----------------------------------------------------------------------------------------------------------
                            // Boss Effect code. Start.
                            if (m_enableFirstBossEffect)
                            {
                                // Inclusive roll, the same pattern as the wave count. Example: 0
                                // and 2 may spawn no effects at all.
                                int iBossEffectAmount = UnityEngine.Random.Range(m_firstBossEffectMinAmount, m_firstBossEffectMaxAmount + 1);

                                // One effect per pass, each placed independently.
                                for (int iWave = 0; iWave < iBossEffectAmount; iWave++)
                                {
                                    // Spawn meteor in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Same disc sampling as the wave, scaled by the effect radius.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_firstBossEffectRadius;

                                    // x and z come from the sample; y stays at the boss's height,
                                    // which the toward-boss push below relies on.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);

                                    // We need to make the rigidbody physics go in the correct direction.
                                    // We need to get the direction of the wave position.

                                    if (!m_firstBossEffectRandomStartMovement)
                                    {
                                        // Without random movement, every effect keeps the prefab's
                                        // default facing.
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        // The integer Random.Range excludes its max, so the yaw
                                        // lies between -359 and 358 degrees.
                                        int randomY = UnityEngine.Random.Range(-359, 359);
                                        // Yaw only: pitch and roll stay 0, so effects spawn level.
                                        quaternion = Quaternion.Euler(0f, randomY, 0f);
                                    }

                                    // Instantiated with the yaw chosen above at the sampled point.
                                    var gameObjectBossEffect = Instantiate(m_firstBossEffect, vSpawnPoint, quaternion);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Boss Effect.
                                    gameObjectBossEffect.AddComponent(typeof(BossStage_Object_HS));
                                    // Effects carry the same ID as creatures, so
                                    // BossStage_Object_HS can match them to this controller.
                                    gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Adding code here for Boss Effect Adds code.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // An effect that happens to carry MonsterAI is timed out
                                        // as a character, like the wave creatures are.
                                        MonsterAI monster = gameObjectBossEffect.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            // Same fixed 60-second span as the wave creatures.
                                            gameObjectBossEffect.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            // Effects without AI use TimedDestruction.
                                            gameObjectBossEffect.AddComponent(typeof(TimedDestruction));
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Adding code here for if the boss gets healed by the object.
                                    if (m_firstBossEffectHealsBoss)
                                    {
                                        // Flags are set on the component added above; the healing
                                        // itself happens in BossStage_Object_HS.
                                        gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_healsBoss = true;
                                        if (m_destroyFirstBossEffectAfterHealingBoss)
                                        {
                                            // Raised only when healing is also on.
                                            gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_killSelf = true;
                                        }
                                    }

                                    // If the gameobject has a rigidbody component
                                    Rigidbody gameObjectRigidBody = gameObjectBossEffect.GetComponent<Rigidbody>();
                                    // Effects without a Rigidbody get no push and stay where they
                                    // spawn.
                                    if (gameObjectRigidBody)
                                    {
                                        // The manual vector comes first in this else-if chain, so
                                        // the other flags are ignored when it is set.
                                        if (m_manuallySetFirstBossEffectVector3)
                                        {
                                            // Example: a vector of (0, 100, 0) with power 3 at a
                                            // fixed step of 0.02 gives (0, 6, 0), applied in one
                                            // call.
                                            gameObjectRigidBody.AddForce(m_firstBossEffectAddForceVector3 * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_firstBossEffectMoveTowardBoss)
                                        {
                                            // Spawn point and boss share y, so the direction is
                                            // horizontal. A zero offset (radius 0, or a sample at
                                            // the centre) normalises to a zero vector and gives no
                                            // push.
                                            Vector3 forceDir = (m_character.transform.position - gameObjectBossEffect.transform.position).normalized;
                                            // Example: power 4 at a fixed step of 0.02 gives an
                                            // impulse of 0.08 toward the boss.
                                            gameObjectRigidBody.AddForce(forceDir * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_firstBossEffectRandomStartMovement)
                                        {                                            
                                            // Pushes along world +z with power times the fixed
                                            // step, as an impulse.
                                            gameObjectRigidBody.AddForce(Vector3.forward * iForcePowerFirstEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }

                                }
                            }

                            // Boss Effect code. End.
                            //-------------------------------------------------------------------------------------------------------------


                            // This makes sure that the monster wave and other logic is only done once.
                            iStageCount++;
                        }
                        // The cursor was advanced just above, so the next check tests stage two's
                        // guard instead.
                        break;
                    // Stage Two
                    case 1 when m_HealthPercent <= m_secondHealthPercent:
                        {
                            // Start message.
                            if (m_stageTwoStartMessage != "")
                            {
                                // Stage two's message, shown when the stage-two string is
                                // non-empty.
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageTwoStartMessage);
                            }
                            // If the unique boss stage information from previous stage is found, then remove the effect.
                            sStatusEffect = m_firstStatusEffect.name.ToString() ?? "";
                            // Checks by name whether stage one's effect is still on the boss. If
                            // it has already ended or been removed, removal is skipped.
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                // The hash is derived from the same name the lookup used, so it
                                // targets that effect.
                                m_removeStatusEffectHash = m_firstStatusEffect.name.GetStableHashCode();
                                // Drops stage one's effect before stage two's is added, so only
                                // one stage effect from this controller is active.
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash, false);
                            }
                            // Setting the Status Effect icon.
                            m_icon = m_stageTwoIcon;
                            // Hashing the status effect from the public variable.
                            m_statusEffectHash = m_secondStatusEffect.name.GetStableHashCode();
                            // Adding the Status Effect.
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);

                            // Force power needs to be set once.
                            iForcePowerSecondEffect = UnityEngine.Random.Range(m_secondBossEffectForcePowerMin, m_secondBossEffectForcePowerMax + 1);

                            // Monster/Creature wave.
                            if (m_enableSecondWave)
                            {
                                //---------------------------------------------------------------------------------
                                // Monster/Creature wave code. Start.
                                int iWaveAmount = UnityEngine.Random.Range(m_secondWaveMinToSpawn, m_secondWaveMaxToSpawn + 1);

                                // One stage-two creature per pass.
                                for (int iWave = 0; iWave < iWaveAmount; iWave++)
                                {
                                    // Spawn monsters/creatures in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Example: radius 6 and a sample of (-0.5, 0.5) give an offset
                                    // of (-3, 3).
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_secondWaveSpawnRadius;

                                    // Sample onto x and z at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);
                                    // Set ground spawn point logic a bit different here. https://github.com/Valheim-Modding/Wiki/wiki/ZoneSystem

                                    if (m_secondWaveSnapToTerrain)
                                    {
                                        // Ground height at the stage-two point, using the shared
                                        // margin.
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        // Replaces y only when stage two snaps.
                                        vSpawnPoint.y = height;
                                    }

                                    // Offset after the optional snap.
                                    vSpawnPoint.y += m_secondWaveSpawnGroundOffset;

                                    // Stage-two creature with identity rotation.
                                    var gameObjectCreature = Instantiate(m_secondWaveMonster, vSpawnPoint, Quaternion.identity);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Creature.
                                    gameObjectCreature.AddComponent(typeof(BossStage_Object_HS));
                                    // Tags the creature with the controller's ID.
                                    gameObjectCreature.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Monster Adds.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // Picks the destroyer type by whether MonsterAI is
                                        // present.
                                        MonsterAI monster = gameObjectCreature.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectCreature.AddComponent(typeof(CharacterTimedDestruction));
                                            // Fixed 60-second span for stage-two adds.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            // Countdown starts at once.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            // Fallback destroyer for spawns without AI.
                                            gameObjectCreature.AddComponent(typeof(TimedDestruction));
                                            gameObjectCreature.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            // Countdown starts at once.
                                            gameObjectCreature.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Find the component of the projectile attached to the game object.
                                    Projectile projectile = gameObjectCreature.GetComponent<Projectile>();
                                    // Projectile setup with the boss as owner.
                                    if (projectile)
                                    {
                                        projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    // Alert applies only where a BaseAI exists.
                                    BaseAI bai = gameObjectCreature.GetComponent<BaseAI>();
                                    if (bai)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            // Alerts the stage-two creature.
                                            bai.Alert();
                                        }
                                    }

                                    // Adding spawn effect. https://github.com/Valheim-Modding/Wiki/wiki/ItemRecipeDatabase#add-effects-to-a-character-spawn

                                    m_spawnEffect.Create(gameObjectCreature.transform.position, gameObjectCreature.transform.rotation, null, 1f, -1);

                                }
                                // Monster/Creature wave code. End.
                                //---------------------------------------------------------------------------------

                            }

                            //-------------------------------------------------------------------------------------------------------------
                            // Boss Effect code. Start.
                            if (m_enableSecondBossEffect)
                            {
                                // Inclusive effect count for stage two.
                                int iBossEffectAmount = UnityEngine.Random.Range(m_secondBossEffectMinAmount, m_secondBossEffectMaxAmount + 1);

                                // One stage-two effect per pass.
                                for (int iWave = 0; iWave < iBossEffectAmount; iWave++)
                                {
                                    // Spawn meteor in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Disc sample scaled by the stage-two effect radius.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_secondBossEffectRadius;

                                    // Kept at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);

                                    // We need to make the rigidbody physics go in the correct direction.
                                    // We need to get the direction of the wave position.

                                    if (!m_secondBossEffectRandomStartMovement)
                                    {
                                        // Prefab facing when random movement is off.
                                        quaternion = Quaternion.identity;
                                    }
                                    else {
                                        // Yaw between -359 and 358 degrees.
                                        int randomY = UnityEngine.Random.Range(-359, 359);
                                        // Level rotation about y only.
                                        quaternion = Quaternion.Euler(0f, randomY, 0f);
                                    }  

                                    // Stage-two effect at the sampled point.
                                    var gameObjectBossEffect = Instantiate(m_secondBossEffect, vSpawnPoint, quaternion);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Boss Effect.
                                    gameObjectBossEffect.AddComponent(typeof(BossStage_Object_HS));
                                    // Same ID tag as the creatures.
                                    gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Adding code here for Boss Effect Adds code.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // MonsterAI selects the character destroyer.
                                        MonsterAI monster = gameObjectBossEffect.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            // Exact 60-second timeout.
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(TimedDestruction));
                                            // Plain 60-second timeout.
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Adding code here for if the boss gets healed by the object.
                                    if (m_secondBossEffectHealsBoss)
                                    {
                                        // Marks the effect as a healer.
                                        gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_healsBoss = true;
                                        if (m_destroySecondBossEffectAfterHealingBoss)
                                        {
                                            // Self-removal flag, only together with healing.
                                            gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_killSelf = true;
                                        }
                                    }

                                    // If the gameobject has a rigidbody component
                                    Rigidbody gameObjectRigidBody = gameObjectBossEffect.GetComponent<Rigidbody>();
                                    // Skips the push when there is no Rigidbody.
                                    if (gameObjectRigidBody)
                                    {
                                        // Manual vector first in the chain.
                                        if (m_manuallySetSecondBossEffectVector3)
                                        {
                                            // Scaled by stage two's power roll and the fixed step.
                                            gameObjectRigidBody.AddForce(m_secondBossEffectAddForceVector3 * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_secondBossEffectMoveTowardBoss)
                                        {
                                            // Horizontal direction from the effect to the boss;
                                            // zero when they coincide.
                                            Vector3 forceDir = (m_character.transform.position - gameObjectBossEffect.transform.position).normalized;
                                            // Impulse sized by stage two's power times the fixed
                                            // step.
                                            gameObjectRigidBody.AddForce(forceDir * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_secondBossEffectRandomStartMovement)
                                        {
                                            // World-forward impulse when only random movement is
                                            // set.
                                            gameObjectRigidBody.AddForce(Vector3.forward * iForcePowerSecondEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }

                                }
                            }
                            // Boss Effect code. End.
                            //-------------------------------------------------------------------------------------------------------------

                            // This makes sure that the monster wave and other logic is only done once.
                            iStageCount++;
                        }
                        // The cursor now points at stage three.
                        break;
                    // Stage Three
                    case 2 when m_HealthPercent <= m_thirdHealthPercent:
                        {
                            // Start message.
                            if (m_stageThreeStartMessage != "")
                            {
                                // Stage three's message, when non-empty.
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageThreeStartMessage);
                            }
                            // If the unique boss stage information from previous stage is found, then remove the effect.
                            sStatusEffect = m_secondStatusEffect.name.ToString() ?? "";
                            // Looks for stage two's effect by name before removing it.
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                // Hash of stage two's effect name.
                                m_removeStatusEffectHash = m_secondStatusEffect.name.GetStableHashCode();
                                // Removes stage two's effect so stage three's replaces it.
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash, false);
                            }
                            // Setting the Status Effect icon.
                            m_icon = m_stageThreeIcon;
                            // Hashing the status effect from the public variable.
                            m_statusEffectHash = m_thirdStatusEffect.name.GetStableHashCode();
                            // Adding the Status Effect.
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);

                            // Force power needs to be set once.
                            iForcePowerThirdEffect = UnityEngine.Random.Range(m_thirdBossEffectForcePowerMin, m_thirdBossEffectForcePowerMax + 1);

                            // Monster/Creature wave.
                            if (m_enableThirdWave)
                            {
                                //---------------------------------------------------------------------------------
                                // Monster/Creature wave code. Start.
                                int iWaveAmount = UnityEngine.Random.Range(m_thirdWaveMinToSpawn, m_thirdWaveMaxToSpawn + 1);

                                // One stage-three creature per pass.
                                for (int iWave = 0; iWave < iWaveAmount; iWave++)
                                {
                                    // Spawn monsters/creatures in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Disc sample scaled by the stage-three radius.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_thirdWaveSpawnRadius;

                                    // Mapped onto x and z at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);
                                    // Set ground spawn point logic a bit different here. https://github.com/Valheim-Modding/Wiki/wiki/ZoneSystem

                                    if (m_thirdWaveSnapToTerrain)
                                    {
                                        // Ground query for stage three.
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        // Uses the ground height as y.
                                        vSpawnPoint.y = height;
                                    }

                                    // Offset after any snap.
                                    vSpawnPoint.y += m_thirdWaveSpawnGroundOffset;

                                    // Stage-three creature, identity rotation.
                                    var gameObjectCreature = Instantiate(m_thirdWaveMonster, vSpawnPoint, Quaternion.identity);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Creature.
                                    gameObjectCreature.AddComponent(typeof(BossStage_Object_HS));
                                    // ID tag for the creature.
                                    gameObjectCreature.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Monster Adds.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // Destroyer type chosen by MonsterAI.
                                        MonsterAI monster = gameObjectCreature.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectCreature.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            // Fixed 60-second span.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            gameObjectCreature.AddComponent(typeof(TimedDestruction));
                                            // Plain 60-second span.
                                            gameObjectCreature.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectCreature.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Find the component of the projectile attached to the game object.
                                    Projectile projectile = gameObjectCreature.GetComponent<Projectile>();
                                    // Projectile setup with the boss as owner.
                                    if (projectile)
                                    {
                                        projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    // Alert needs a BaseAI.
                                    BaseAI bai = gameObjectCreature.GetComponent<BaseAI>();
                                    if (bai)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            // Alerts the stage-three creature.
                                            bai.Alert();
                                        }
                                    }

                                    // Adding spawn effect. https://github.com/Valheim-Modding/Wiki/wiki/ItemRecipeDatabase#add-effects-to-a-character-spawn

                                    m_spawnEffect.Create(gameObjectCreature.transform.position, gameObjectCreature.transform.rotation, null, 1f, -1);

                                }
                                // Monster/Creature wave code. End.
                                //---------------------------------------------------------------------------------

                            }

                            //-------------------------------------------------------------------------------------------------------------
                            // Boss Effect code. Start.
                            if (m_enableThirdBossEffect)
                            {
                                // Inclusive effect count for stage three.
                                int iBossEffectAmount = UnityEngine.Random.Range(m_thirdBossEffectMinAmount, m_thirdBossEffectMaxAmount + 1);

                                // One stage-three effect per pass.
                                for (int iWave = 0; iWave < iBossEffectAmount; iWave++)
                                {
                                    // Spawn meteor in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Disc sample for stage-three effects.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_thirdBossEffectRadius;

                                    // Flat at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);

                                    // We need to make the rigidbody physics go in the correct direction.
                                    // We need to get the direction of the wave position.

                                    if (!m_thirdBossEffectRandomStartMovement)
                                    {
                                        // Prefab facing.
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        // Yaw between -359 and 358 degrees.
                                        int randomY = UnityEngine.Random.Range(-359, 359);
                                        // Rotation about y only.
                                        quaternion = Quaternion.Euler(0f, randomY, 0f);
                                    }

                                    // Stage-three effect instance.
                                    var gameObjectBossEffect = Instantiate(m_thirdBossEffect, vSpawnPoint, quaternion);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Boss Effect.
                                    gameObjectBossEffect.AddComponent(typeof(BossStage_Object_HS));
                                    // ID tag for the effect.
                                    gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Adding code here for Boss Effect Adds code.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // MonsterAI check for the destroyer type.
                                        MonsterAI monster = gameObjectBossEffect.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            // 60-second character timeout.
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(TimedDestruction));
                                            // 60-second plain timeout.
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Adding code here for if the boss gets healed by the object.
                                    if (m_thirdBossEffectHealsBoss)
                                    {
                                        // Healer flag.
                                        gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_healsBoss = true;
                                        if (m_destroyThirdBossEffectAfterHealingBoss)
                                        {
                                            // Self-removal flag.
                                            gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_killSelf = true;
                                        }
                                    }

                                    // If the gameobject has a rigidbody component
                                    Rigidbody gameObjectRigidBody = gameObjectBossEffect.GetComponent<Rigidbody>();
                                    // Push only with a Rigidbody.
                                    if (gameObjectRigidBody)
                                    {
                                        // Manual vector first.
                                        if (m_manuallySetThirdBossEffectVector3)
                                        {
                                            // Uses stage three's power roll.
                                            gameObjectRigidBody.AddForce(m_thirdBossEffectAddForceVector3 * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_thirdBossEffectMoveTowardBoss)
                                        {
                                            // Horizontal direction toward the boss.
                                            Vector3 forceDir = (m_character.transform.position - gameObjectBossEffect.transform.position).normalized;
                                            // Toward-boss impulse.
                                            gameObjectRigidBody.AddForce(forceDir * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_thirdBossEffectRandomStartMovement)
                                        {
                                            // World-forward fallback impulse.
                                            gameObjectRigidBody.AddForce(Vector3.forward * iForcePowerThirdEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }

                                }
                            }
                            // Boss Effect code. End.
                            //-------------------------------------------------------------------------------------------------------------

                            // This makes sure that the monster wave and other logic is only done once.
                            iStageCount++;
                        }
                        // The cursor now points at stage four.
                        break;
                    // Stage Four
                    case 3 when m_HealthPercent <= m_fourthHealthPercent:
                        {
                            // Start message.
                            if (m_stageFourStartMessage != "")
                            {
                                // Stage four's message, when non-empty.
                                MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_stageFourStartMessage);
                            }
                            // If the unique boss stage information from previous stage is found, then remove the effect.
                            sStatusEffect = m_thirdStatusEffect.name.ToString() ?? "";
                            // Looks for stage three's effect by name.
                            if (m_character.GetSEMan().HaveStatusEffect(sStatusEffect))
                            {
                                // Hash of stage three's effect name.
                                m_removeStatusEffectHash = m_thirdStatusEffect.name.GetStableHashCode();
                                // Removes stage three's effect before stage four's is added.
                                m_character.GetSEMan().RemoveStatusEffect(m_removeStatusEffectHash, false);
                            }
                            // Setting the Status Effect icon.
                            m_icon = m_stageFourIcon;
                            // Hashing the status effect from the public variable.
                            m_statusEffectHash = m_fourthStatusEffect.name.GetStableHashCode();
                            // Adding the Status Effect.
                            m_character.GetSEMan().AddStatusEffect(m_statusEffectHash, true);

                            // Force power needs to be set once.
                            iForcePowerFourthEffect = UnityEngine.Random.Range(m_fourthBossEffectForcePowerMin, m_fourthBossEffectForcePowerMax + 1);

                            // Monster/Creature wave.
                            if (m_enableFourthWave)
                            {
                                //---------------------------------------------------------------------------------
                                // Monster/Creature wave code. Start.
                                int iWaveAmount = UnityEngine.Random.Range(m_fourthWaveMinToSpawn, m_fourthWaveMaxToSpawn + 1);

                                // One stage-four creature per pass.
                                for (int iWave = 0; iWave < iWaveAmount; iWave++)
                                {
                                    // Spawn monsters/creatures in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Disc sample for the last wave.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_fourthWaveSpawnRadius;

                                    // Mapped onto x and z at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);
                                    // Set ground spawn point logic a bit different here. https://github.com/Valheim-Modding/Wiki/wiki/ZoneSystem

                                    if (m_fourthWaveSnapToTerrain)
                                    {
                                        // Ground query for stage four.
                                        ZoneSystem.instance.GetSolidHeight(vSpawnPoint, out float height, m_getSolidHeightMargin);
                                        // Ground height as y.
                                        vSpawnPoint.y = height;
                                    }

                                    // Offset after any snap.
                                    vSpawnPoint.y += m_fourthWaveSpawnGroundOffset;

                                    // Stage-four creature.
                                    var gameObjectCreature = Instantiate(m_fourthWaveMonster, vSpawnPoint, Quaternion.identity);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Creature.
                                    gameObjectCreature.AddComponent(typeof(BossStage_Object_HS));
                                    // ID tag.
                                    gameObjectCreature.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Monster Adds.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // Destroyer type chosen by MonsterAI.
                                        MonsterAI monster = gameObjectCreature.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectCreature.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            // Fixed 60-second span.
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectCreature.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            gameObjectCreature.AddComponent(typeof(TimedDestruction));
                                            // Plain 60-second span.
                                            gameObjectCreature.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectCreature.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Find the component of the projectile attached to the game object.
                                    Projectile projectile = gameObjectCreature.GetComponent<Projectile>();
                                    // Projectile setup.
                                    if (projectile)
                                    {
                                        projectile.Setup(m_character, Vector3.zero, -1f, null, null, null);
                                    }
                                    // Alert needs a BaseAI.
                                    BaseAI bai = gameObjectCreature.GetComponent<BaseAI>();
                                    if (bai)
                                    {
                                        if (m_alertSpawnedCreatures)
                                        {
                                            // Alerts the stage-four creature.
                                            bai.Alert();
                                        }
                                    }

                                    // Adding spawn effect. https://github.com/Valheim-Modding/Wiki/wiki/ItemRecipeDatabase#add-effects-to-a-character-spawn

                                    m_spawnEffect.Create(gameObjectCreature.transform.position, gameObjectCreature.transform.rotation, null, 1f, -1);

                                }
                                // Monster/Creature wave code. End.
                                //---------------------------------------------------------------------------------

                            }

                            //-------------------------------------------------------------------------------------------------------------
                            // Boss Effect code. Start.
                            if (m_enableFourthBossEffect)
                            {
                                // Inclusive effect count for stage four.
                                int iBossEffectAmount = UnityEngine.Random.Range(m_fourthBossEffectMinAmount, m_fourthBossEffectMaxAmount + 1);

                                // One stage-four effect per pass.
                                for (int iWave = 0; iWave < iBossEffectAmount; iWave++)
                                {
                                    // Spawn meteor in circle area
                                    // https://docs.unity3d.com/ScriptReference/Random-insideUnitCircle.html // x and y values from the insideUnitCircle are passed into the spawnposOnCircle Vector3 position x and z values. This should center around just below the boss.

                                    Vector3 beginningPos = m_character.transform.position;
                                    // Disc sample for stage-four effects.
                                    Vector2 spawnposOnCircle = UnityEngine.Random.insideUnitCircle * m_fourthBossEffectRadius;

                                    // Flat at the boss's height.
                                    vSpawnPoint = beginningPos + new Vector3(spawnposOnCircle.x, 0f, spawnposOnCircle.y);

                                    // We need to make the rigidbody physics go in the correct direction.
                                    // We need to get the direction of the wave position.

                                    if (!m_fourthBossEffectRandomStartMovement)
                                    {
                                        // Prefab facing.
                                        quaternion = Quaternion.identity;
                                    }
                                    else
                                    {
                                        // Yaw between -359 and 358 degrees.
                                        int randomY = UnityEngine.Random.Range(-359, 359);
                                        // Rotation about y only.
                                        quaternion = Quaternion.Euler(0f, randomY, 0f);
                                    }

                                    // Stage-four effect instance.
                                    var gameObjectBossEffect = Instantiate(m_fourthBossEffect, vSpawnPoint, quaternion);

                                    // Adding the BossStage_Object_HS script to look for the same uniqueID in the Boss Effect.
                                    gameObjectBossEffect.AddComponent(typeof(BossStage_Object_HS));
                                    // ID tag.
                                    gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_spawnedUniqueID = m_uniqueID;

                                    // Adding code here for Boss Effect Adds code.
                                    if (m_removeAddsAtEndOfTimer)
                                    {
                                        // MonsterAI check.
                                        MonsterAI monster = gameObjectBossEffect.GetComponent<MonsterAI>();
                                        if (monster)
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(CharacterTimedDestruction));
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMin = 60f;
                                            // 60-second character timeout.
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().m_timeoutMax = 60f;
                                            gameObjectBossEffect.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                        else
                                        {
                                            gameObjectBossEffect.AddComponent(typeof(TimedDestruction));
                                            // 60-second plain timeout.
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().m_timeout = 60f;
                                            gameObjectBossEffect.GetComponent<TimedDestruction>().Trigger();
                                        }

                                    }

                                    // Adding code here for if the boss gets healed by the object.
                                    if (m_fourthBossEffectHealsBoss)
                                    {
                                        // Healer flag.
                                        gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_healsBoss = true;
                                        if (m_destroyFourthBossEffectAfterHealingBoss)
                                        {
                                            // Self-removal flag.
                                            gameObjectBossEffect.GetComponent<BossStage_Object_HS>().m_killSelf = true;
                                        }
                                    }

                                    // If the gameobject has a rigidbody component
                                    Rigidbody gameObjectRigidBody = gameObjectBossEffect.GetComponent<Rigidbody>();
                                    // Push only with a Rigidbody.
                                    if (gameObjectRigidBody)
                                    {
                                        // Manual vector first.
                                        if (m_manuallySetFourthBossEffectVector3)
                                        {
                                            // Uses stage four's power roll.
                                            gameObjectRigidBody.AddForce(m_fourthBossEffectAddForceVector3 * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Force);
                                        }
                                        else if (m_fourthBossEffectMoveTowardBoss)
                                        {
                                            // Horizontal direction toward the boss.
                                            Vector3 forceDir = (m_character.transform.position - gameObjectBossEffect.transform.position).normalized;
                                            // Toward-boss impulse.
                                            gameObjectRigidBody.AddForce(forceDir * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                        else if (m_fourthBossEffectRandomStartMovement)
                                        {
                                            // World-forward fallback impulse.
                                            gameObjectRigidBody.AddForce(Vector3.forward * iForcePowerFourthEffect * Time.fixedDeltaTime, ForceMode.Impulse);
                                        }
                                    }

                                }
                            }
                            // Boss Effect code. End.
                            //-------------------------------------------------------------------------------------------------------------

                            // This makes sure that the monster wave and other logic is only done once.
                            iStageCount++;
                        }
                        // With the cursor at 4, the end phase below waits until the remaining time
                        // m_ttl - m_time is within fEndCounter. Example: an m_ttl of 900 checked
                        // at an m_time of 845 leaves 55, which opens it. Checks still come only
                        // once per interval.
                        break;
                    // End
                    case 4 when m_ttl - m_time <= fEndCounter:
                        {
                            // Killing the boss at the end of the timer.
                            if (m_killBossAtEndOfTimer)
                            {
                                
                                // Only non-player characters can be doomed; the as-cast gives null
                                // for anything that is not a Player.
                                Player player = m_character as Player;
                                // Requires ZNetScene to exist, so nothing happens before the
                                // network scene is up.
                                if (!player && ZNetScene.instance)
                                {
                                    // Stored in the field so the ownership steps below use the
                                    // boss's own view.
                                    m_nview = m_character.gameObject.GetComponent<ZNetView>();
                                    if (m_nview)
                                    {
                                        // Claims ownership so the owner test below can pass on
                                        // this peer.
                                        m_nview.ClaimOwnership();
                                        // Destruction is attached only on a valid view owned here,
                                        // so the peer that holds the boss adds it.
                                        if (m_nview.IsValid() && m_nview.IsOwner())
                                        {
                                            // Add character timed destruction
                                            m_character.gameObject.AddComponent(typeof(CharacterTimedDestruction));
                                            // Min and max both equal fEndCounter, so the boss is
                                            // removed exactly 60 seconds later.
                                            m_character.gameObject.GetComponent<CharacterTimedDestruction>().m_timeoutMin = fEndCounter;
                                            m_character.gameObject.GetComponent<CharacterTimedDestruction>().m_timeoutMax = fEndCounter;
                                            // Starts the countdown right away.
                                            m_character.gameObject.GetComponent<CharacterTimedDestruction>().Trigger();
                                        }
                                    }
                                    // Inside the non-player branch but outside the ownership test,
                                    // so the message shows even when no network view was found.
                                    if (m_youLostMessage != "")
                                    {
                                        MessageHud.instance.ShowMessage(MessageHud.MessageType.Center, m_youLostMessage);
                                    }
                                }

                            }
                            // Set whether or not the kill option is on, so the effect ends at the
                            // next IsDone call.
                            m_isDone = true;
                            // Leaves the switch; the cursor stays at 4.
                            break;
                        }

                }


            }
        }

        /// <summary>
        /// Ends the effect when the base says so, when the end phase has run, or when the character
        /// is gone.
        /// </summary>
        public override bool IsDone()
        {
            // The base class's own completion rules come first.
            if (base.IsDone())
            {
                return true;
            }
            // Set only by the end phase in UpdateStatusEffect.
            if (m_isDone)
            {
                return true;
            }
            // Unity's null test is also true for a destroyed character, so the effect stops
            // instead of working on a dead reference.
            if (!m_character)
            {
                return true;
            }
            return false;
        }
    }
}
