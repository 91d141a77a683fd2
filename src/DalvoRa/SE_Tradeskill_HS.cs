using UnityEngine;

namespace DalvoRa
{
  public class SE_Tradeskill_HS : StatusEffect
  // OnEnable :: Sets up prefab name and locks the tooltip
  // CanAdd :: Sets up prefab name check, requires an effect before adding itself, and looks at rng before applying itself or not
  // Setup ::  assigns player and rolls/calculates values that are then used onStop: the spawn point for the material drop, the array selected by skillRoll and the object to spawn
  // Stop :: Applies the boon to a player, adds the prefab and message, then rolls rng to see if the material drop (if enabled) is successful and spawns it
  {
    // Player Property
    [Header("Player")]
    public string m_requiresThisEffect = null;
    public Skills.SkillType m_tradeSkill = Skills.SkillType.None;

    // Information Properties
    [Header("__Gathering and Collecting__")]
    public int m_hitChance = 100;
    public string m_boonMessage = "$se_gatherbuff_ah";
    [Header("Boon")]
    public StatusEffect m_boonEffect = null;
    public EffectList m_boonFX = new EffectList();

    // Material Drop Properties
    [Header("Material Drops")]
    public float m_dropSpawnRadius = 1f;
    public bool m_useSkillLevelForDropChance;
    public int m_materialDropChance = 0;
    public bool m_enableRareDrops;
    public string m_dropSpawnMessage = "$se_rareitem_ah";
    public EffectList m_dropSpawnEffects = new EffectList();
    
    // Lists that get called from SkillLevel Properties
    [Header("Novice (0-24)")]
    public bool m_hasNoDrop = true;
    [Header("Apprentice (25-49)")]
    public ItemDrop[] m_uncommonDropList = new ItemDrop[0];
    [Header("Journeyman (50-74)")]
    public ItemDrop[] m_rareDropList = new ItemDrop[0];
    [Header("Master (75-99)")]
    public ItemDrop[] m_epicDropList = new ItemDrop[0];
    [Header("Grand Master (100 or over)")]
    public ItemDrop[] m_legendaryDropList = new ItemDrop[0];

    // Locks Tooltip
    [Header("Tooltips")]
    public bool m_autoTooltip = true;

    // Optional loggers for trouble shooting. Set them to true in the inspector to debug to console
    [Header("Logging")]
    public bool m_enableLogging;
    
    // Property Variables
    private string m_prefabNameOfThisScriptableObject;
    private int hitRoll;
    private int uncommonItemsArrayLength;
    private int rareItemsArrayLength;
    private int epicItemsArrayLength;
    private int legendaryItemsArrayLength;
    private string pickableEffect;
    private int pickableEffectHash;
    private int selector;
    private Vector3 spawnPoint;
    private int itemHitRoll;
    private int skillRoll;
    private string effectName;
    private string rareItemName;
    private float skillLevel;
    private ItemDrop[] chosenList;
    private GameObject objectToSpawn;
    private Player player;
    // OnLoad
    public void OnEnable()
    {
      m_prefabNameOfThisScriptableObject = this.name.ToString() ?? "";
      uncommonItemsArrayLength = m_uncommonDropList.Length;
      rareItemsArrayLength = m_rareDropList.Length;
      epicItemsArrayLength = m_epicDropList.Length;
      legendaryItemsArrayLength = m_legendaryDropList.Length;
      if (m_autoTooltip)
      {
        m_tooltip = "$effect_effects_ah";
      }
    }
    // CanAdd Condition For Hit Chance and Required Effect
    public override bool CanAdd(Character character)
    {
      if (character.GetSEMan().HaveStatusEffect(m_prefabNameOfThisScriptableObject))
      {
        if (m_enableLogging)
          Debug.Log("Effect already active: " + m_prefabNameOfThisScriptableObject);
        return false;
      }
      if (!string.IsNullOrEmpty(m_requiresThisEffect))
      {
        if (character.GetSEMan().HaveStatusEffect(m_requiresThisEffect) == false)
        {
          return false;
        }
      }
      hitRoll = Random.Range(1, 101);
      if (hitRoll > m_hitChance)
      {
        if (m_enableLogging)
          Debug.Log("Hit Roll failed with a roll of: " + hitRoll);
        return false;
      }
      return base.CanAdd(character);
    }
    // Setup Rolls and Spawns
    public override void Setup(Character character)
    {
      base.Setup(character);
      player = m_character as Player;
      if (player)
      {
        skillLevel = m_character.GetSkillLevel(m_tradeSkill);
        if (m_useSkillLevelForDropChance)
        {
          m_materialDropChance = (int)Mathf.Floor(skillLevel);
        }
        itemHitRoll = Random.Range(1, 101);
        Vector3 position = m_character.transform.position;
        Vector2 circle = Random.insideUnitCircle * m_dropSpawnRadius;
        spawnPoint = position + new Vector3(circle.x, 0f, circle.y);        
        if (skillLevel >= 0f && skillLevel < 25f)
          skillRoll = 0;
        else if (skillLevel >= 25f && skillLevel < 50f)
          skillRoll = 1;
        else if (skillLevel >= 50f && skillLevel < 75f)
          skillRoll = 2;
        else if (skillLevel >= 75f && skillLevel < 100f)
          skillRoll = 3;
        else if (skillLevel >= 100f)
          skillRoll = 4;
        switch (m_enableRareDrops ? skillRoll : 0)
        {
          case 0://outside margins necessitates no roll
            m_enableRareDrops = false;break;
          case 1:
            chosenList = m_uncommonDropList;
            selector = Random.Range(0, uncommonItemsArrayLength);
            objectToSpawn = chosenList[selector].gameObject;
            break;
          case 2:
            chosenList = m_rareDropList;
            selector = Random.Range(0, rareItemsArrayLength);
            objectToSpawn = chosenList[selector].gameObject;
            break;
          case 3:
            chosenList = m_epicDropList;
            selector = Random.Range(0, epicItemsArrayLength);
            objectToSpawn = chosenList[selector].gameObject;
            break;
          case 4:
            chosenList = m_legendaryDropList;
            selector = Random.Range(0, legendaryItemsArrayLength);
            objectToSpawn = chosenList[selector].gameObject;
            break;
        }
      }
    }
    // OnStop, Applies any Boon and rolls Material Drops and spawns the appropriate objects.
    public override void Stop()
    {
      base.Stop();
      if (player)
      {
        if (m_boonEffect != null)
        {
          // Boon Apply
          pickableEffect = m_boonEffect.name.ToString() ?? "";
          pickableEffectHash = pickableEffect.GetStableHashCode();
          effectName = m_boonEffect.m_name.ToString();
          m_character.GetSEMan().AddStatusEffect(pickableEffectHash, resetTime: false);
          // Boon AddMessage
          if (!string.IsNullOrEmpty(m_boonMessage))
          {
            m_character.Message(MessageHud.MessageType.Center, m_boonMessage + effectName);
          }
          // Boon Apply FX
          if (m_boonFX != null)
          {
            m_boonFX.Create(m_character.transform.position, m_character.transform.rotation, null, 1f, -1);
          }
        }
        // Drop Material Item FX
        if (m_enableRareDrops && itemHitRoll <= m_materialDropChance)
        {
          Object.Instantiate(objectToSpawn, spawnPoint, Quaternion.identity);
          if (!string.IsNullOrEmpty(m_dropSpawnMessage))
          {
            rareItemName = chosenList[selector].m_itemData.m_shared.m_name.ToString();
            m_character.Message(MessageHud.MessageType.Center, m_dropSpawnMessage + rareItemName);
          }
          if (m_dropSpawnEffects != null)
          {
            m_dropSpawnEffects.Create(m_character.transform.position, m_character.transform.rotation, null, 1f, -1);
          }
        }
      }
    }
  }
}
