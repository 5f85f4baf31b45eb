/*
 * Registers a BepInEx plugin that binds six config entries in Awake and then installs two IL
 * manipulators that rewrite game methods. The RecalculateStats manipulator replaces a 0.08
 * constant with PSGPercent, appends two scaled armor terms after a matched armor product, and
 * swaps a per-stack constant for RBSprint. The OnCrit manipulator replaces both 4f constants in a
 * healing expression with HScytheBase and HScytheScale. Config values are embedded as IL constants
 * when a manipulator runs, not read at each call.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using MonoMod.Cil;
using Mono.Cecil.Cil;

namespace MineLio
{
    /// <summary>
    /// A hard dependency makes BepInEx refuse to load this plugin when r2api is absent.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("miviTec.GalleDor", "GardeLin's Balance Mod", "1.2.1")]
    public class GalleDor : BaseUnityPlugin
    {
        /// <summary>
        /// Static so the hook lambdas can read them; they are null until Awake binds them.
        /// </summary>
        public static ConfigEntry<float> PSGPercent { get; set; }
        public static ConfigEntry<float> RBArmor { get; set; }
        public static ConfigEntry<int> RBSprint { get; set; }
        public static ConfigEntry<float> RWArmor { get; set; }
        public static ConfigEntry<float> HScytheBase { get; set; }
        public static ConfigEntry<float> HScytheScale { get; set; }


        public void Awake()
        {
            Logger.LogMessage("Execute Order 66");
            PSGPercent = Config.Bind("BalanceMod", "PSGPercent", 0.12f, "Determines what percentage of health personal shield generators use. I.E., .12 for 12% respectively. In vanilla this is 8%.");
            RBArmor = Config.Bind("BalanceMod", "RoseBucklerArmor", 10f, "Determines how much armor Rose Buckler gives all the time in addition to sprinting. I.E., 10 for 10 armor. In vanilla this is 0.");
            RBSprint = Config.Bind("BalanceMod", "RoseBucklerSprint", 30, "Determines how much armor Rose Buckler gives while sprinting. I.E. 30 for 30 armor. This is also the vanilla default, but now able to be changed if desried.");
            RWArmor = Config.Bind("BalanceMod", "RedWhipArmor", 7f, "Determines how much armor Red Whip gives. I.E., 7 for 7 armor. In vanilla this is 0.");
            // With the defaults 2 and 2, one stack heals 2 + 1×2 = 4 and two stacks heal 2 + 2×2 =
            // 6.
            HScytheBase = Config.Bind("BalanceMod", "HarvestersScytheBaseHeal", 2f, "Determines how much base health Harvester's scythe gives. However, the calculations are done where one stack will give you this base value + the scaling value in the config below. I.E., if 2 for this field and 3 for the next field, then the first stack gives you 5 health, while additional stacks increases by 3. The vanilla values are 4 and 4 respectively.");
            HScytheScale = Config.Bind("BalanceMod", "HarvestersScytheScaleHeal", 2f, "Determines the scaling health benefit of another stack of Harvester's Scythe. Remember, this also is included in the first stack (see above for example). In vanilla this is 4.");
            
            // Must come after the Bind calls, because the manipulator reads each entry's Value.
            IL.RoR2.CharacterBody.RecalculateStats += (il) =>
            {
                ILCursor c = new ILCursor(il);
                // GotoNext throws if this exact sequence is not found, so a game build that
                // changes these locals or constants makes the patch fail.
                c.GotoNext(
                     x => x.MatchLdloc(43),
                     x => x.MatchLdloc(2),
                     x => x.MatchConvR4(),
                     x => x.MatchLdcR4(0.08f)
                    );
                // The cursor starts on the matched ldloc 43; three steps reach the ldc.r4 0.08, so
                // a PSGPercent of 0.12 replaces 0.08.
                c.Index += 3;
                c.Next.Operand = PSGPercent.Value;
                c.GotoNext(
                    x => x.MatchLdarg(0),
                    x => x.MatchLdarg(0),
                    x => x.MatchCallvirt<CharacterBody>("get_armor"),
                    x => x.MatchLdloc(22),
                    x => x.MatchConvR4(),
                    x => x.MatchLdcR4(70f),
                    x => x.MatchMul()
                    );
                // Seven steps move past the mul, so the emitted code runs on the product already
                // on the stack.
                c.Index += 7;
                // Adds local 19 times RBArmor to that value; for example, 2 in local 19 with 10
                // armor adds 20.
                c.Emit(OpCodes.Ldloc, 19);
                c.Emit(OpCodes.Conv_R4);
                c.Emit(OpCodes.Ldc_R4, RBArmor.Value);
                c.Emit(OpCodes.Mul);
                c.Emit(OpCodes.Add);

                // Likewise adds local 4 times RWArmor; 1 in local 4 with 7 armor adds 7.
                c.Emit(OpCodes.Ldloc, 4);
                c.Emit(OpCodes.Conv_R4);
                c.Emit(OpCodes.Ldc_R4, RWArmor.Value);
                c.Emit(OpCodes.Mul);
                c.Emit(OpCodes.Add);

                // Searches onward from the inserted code for the later armor read that loads local
                // 19.
                c.GotoNext(
                       x => x.MatchLdarg(0),
                       x => x.MatchLdarg(0),
                       x => x.MatchCallvirt<CharacterBody>("get_armor"),
                       x => x.MatchLdloc(19)
                    );
                // Step past ldloc 19, so the game's per-stack 30 is removed and replaced with the
                // configured per-stack sprint armor. The stack count that loc 19 supplies is still
                // read and multiplied by it.
                c.Index += 4;
                c.Remove();
                // RBSprint is an int entry, so it is pushed with Ldc_I4.
                c.Emit(OpCodes.Ldc_I4, RBSprint.Value);
            };

            IL.RoR2.GlobalEventManager.OnCrit += (il) =>
            {
                ILCursor c = new ILCursor(il);
                // The cursor lands on the first 4f.
                c.GotoNext(
                    x => x.MatchLdcR4(4f), //Vanilla healing value
                    x => x.MatchLdloc(2), //stacks
                    x => x.MatchConvR4(),
                    x => x.MatchLdcR4(4f) //vanilla healing per stack value
                    );
                // After the removal and the emit, the cursor sits on ldloc 2.
                c.Remove();
                c.Emit(OpCodes.Ldc_R4, HScytheBase.Value); //now just fully override the first stack benefit value.
                // Skips ldloc 2 and conv.r4 to reach the second 4f.
                c.Index += 2;
                c.Remove();
                c.Emit(OpCodes.Ldc_R4, HScytheScale.Value); //now the stack benefit is fully the configurable value, since base has been overriden.
                
            };
        }
    }
}
