// Stand-in for the game: a character's stats and the crit heal, written so that their IL holds
// what the plugin's hooks match (the unused locals stand for the game's other stats).
namespace RoR2
{
    public class CharacterBody
    {
        public int shieldGenerators, roseBucklers, redWhips, armorPlates, scythes;
        public float maxHealth, health, shield;
        public bool isSprinting;

        public virtual float armor { get; set; }

        public void RecalculateStats()
        {
            int s0, s1, generators = shieldGenerators, s3, whips = redWhips, s5, s6, s7, s8, s9, s10, s11, s12, s13, s14, s15, s16, s17, s18,
                bucklers = roseBucklers, s20, s21, plates = armorPlates, s23, s24, s25, s26, s27, s28, s29, s30, s31, s32, s33, s34, s35, s36,
                s37, s38, s39, s40, s41, s42;
            float health = maxHealth;
            shield = health * (generators * 0.08f);
            armor = 0f;
            armor = armor + plates * 70f;
            if (isSprinting)
            {
                armor = armor + bucklers * 30;
            }
        }
    }

    public class GlobalEventManager
    {
        public void OnCrit(CharacterBody body)
        {
            int s0, s1, scythes = body.scythes;
            if (scythes > 0)
            {
                body.health += 4f + scythes * 4f;
            }
        }
    }
}
