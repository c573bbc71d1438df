/*
 * Checks game rules, mostly in isolation: gene mixing and mutation, soil treatment by items, cloud
 * rain, timed stat effects, the support tower's aura and melee knockback. Towers are built with
 * their behaviour disabled so only the component under test changes their stats. Tests that need
 * the grid, physics layers or the enemy prefab load the Game scene first. Private members are
 * reached through reflection with the Private flags, and Random is seeded by GameTest, so the
 * statistical counts are repeatable.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SoilType;

public class RulesTests : GameTest
{
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    static PlantData Parent(params Gene[] genes) => new PlantData { plantName = "P", genes = genes.ToList() };
    /// <summary>
    /// Single throws if a gene type is missing or appears twice.
    /// </summary>
    static float Value(PlantData p, GeneType t) => p.genes.Single(g => g.type == t).value;

    /// <summary>
    /// Instantiates the scene's enemy prefab at a position and initializes it with the given data.
    /// </summary>
    static EnemyAI Enemy(Vector3 at, EnemyData data)
    {
        var enemy = UnityEngine.Object.Instantiate(Scenes.EnemyPrefab(), at, Quaternion.identity).GetComponent<EnemyAI>();
        enemy.Initialize(data, 1);
        return enemy;
    }

    [Fact]
    public void GenesMixByDominanceAndMutationsStayInRange()
    {
        var combiner = new GameObject("Genes").AddComponent<GeneCombiner>();
        combiner.mutationChance = 0;
        var child = combiner.CombinePlants(
            Parent(new Gene(GeneType.Health, 0.8f, true), new Gene(GeneType.SeedFertility, 0.8f, true), new Gene(GeneType.attackRange, 0.2f, false)),
            Parent(new Gene(GeneType.Health, 0.4f, false), new Gene(GeneType.SeedFertility, 0.4f, true), new Gene(GeneType.attackRange, 0.6f, false)));
        // A dominant 0.8 against a recessive 0.4 gives 0.7, which fits a 3:1 weight toward the
        // dominant value: 0.8×0.75 + 0.4×0.25. Two dominant or two recessive values are plain
        // averages: 0.6 and 0.4.
        Assert.Equal(0.7, Value(child, GeneType.Health), 4);
        Assert.Equal(0.6, Value(child, GeneType.SeedFertility), 4);
        Assert.Equal(0.4, Value(child, GeneType.attackRange), 4);
        // The child is dominant when either parent's gene is.
        Assert.Equal(new[] { true, true, false }, child.genes.Select(g => g.isDominant));
        Assert.Equal(1, child.generation);

        int dominant = 0, recessive = 0;
        var d = Parent(new Gene(GeneType.attackDamage, 0.5f, true));
        var r = Parent(new Gene(GeneType.attackCooldown, 0.5f, false));
        // Both parent orders are tried, so position does not decide inheritance.
        for (int i = 0; i < 200; i++)
        {
            var only = i % 2 == 0 ? combiner.CombinePlants(d, r) : combiner.CombinePlants(r, d);
            dominant += only.genes.Count(g => g.type == GeneType.attackDamage);
            recessive += only.genes.Count(g => g.type == GeneType.attackCooldown);
        }
        // A gene held dominant by only one parent is inherited every time; a recessive one is
        // inherited in fewer than half of the 200 crosses but at least once.
        Assert.Equal(200, dominant);
        Assert.InRange(recessive, 1, 99);

        combiner.mutationChance = 1;
        combiner.mutationIntensity = 0.5f;
        // Values near 0 and 1 with mutation forced on check that mutated values are clamped to [0,
        // 1] while still moving.
        var edge = Parent(new Gene(GeneType.Health, 0.95f, true), new Gene(GeneType.SeedFertility, 0.05f, true));
        var mutated = Enumerable.Range(0, 20).SelectMany(_ => combiner.CombinePlants(edge, edge).genes).ToList();
        Assert.All(mutated, g => Assert.InRange(g.value, 0f, 1f));
        Assert.Contains(mutated, g => g.value != 0.95f && g.value != 0.05f);
    }

    [Fact]
    public void SoilTreatmentAppliesOneRuleAndAlwaysSpendsOneUnit()
    {
        Load("Game");
        var tile = BattleManager.Instance.gridSystem.grid[0, 0];
        var cases = new (SoilType from, ItemSoilTreatmentType item, SoilType to)[]
        {
            (Normal, ItemSoilTreatmentType.Waterer, Wet), (Arid, ItemSoilTreatmentType.Waterer, Normal),
            (Normal, ItemSoilTreatmentType.Dehumidifier, Arid), (Fertile, ItemSoilTreatmentType.Dehumidifier, Arid),
            (In_the_weeds, ItemSoilTreatmentType.Dehumidifier, Arid), (Wet, ItemSoilTreatmentType.Dehumidifier, Normal),
            (Normal, ItemSoilTreatmentType.Fertilizer, Fertile), (Wet, ItemSoilTreatmentType.Fertilizer, Fertile),
            (Rocky, ItemSoilTreatmentType.ClearAwayStones, Normal), (Corrupted, ItemSoilTreatmentType.CleanUpRadiation, Normal),
            (In_the_weeds, ItemSoilTreatmentType.ClearTheWeeds, Normal),
            (Rocky, ItemSoilTreatmentType.Waterer, Rocky), (Wet, ItemSoilTreatmentType.Waterer, Wet), (Arid, ItemSoilTreatmentType.Fertilizer, Arid),
        };
        // The query is lazy and runs in order inside Assert.Equal, reusing the same tile for each
        // case.
        var results = cases.Select(c =>
        {
            var item = new ItemData(c.item.ToString(), 2, null, null, ItemType.OneUse, c.item);
            BattleManager.Instance.SelectedItem = item;
            tile.soilType = c.from;
            tile.OnMouseClick();
            // The sprite name must match the new soil, and the count drops from 2 to 1 even when
            // the soil stays the same, as with Rocky watered.
            return (tile.soilType, tile.GetComponent<SpriteRenderer>().sprite.name, item.Count);
        });
        // The last three cases are combinations with no rule, which leave the soil unchanged.
        Assert.Equal(cases.Select(c => (c.to, c.to.ToString(), 1)), results);
    }

    [Fact]
    public void CloudRainChangesSoilByTheCloudsKind()
    {
        var cloud = new GameObject("Cloud").AddComponent<CloudMovement>();
        SoilType Rain(SoilType kind, SoilType soil)
        {
            // The cloud's kind lives in a private field, so each case sets it before invoking the
            // private ChangeSoilType.
            typeof(CloudMovement).GetField("soilTypeAfterRain", Private).SetValue(cloud, kind);
            return (SoilType)typeof(CloudMovement).GetMethod("ChangeSoilType", Private).Invoke(cloud, new object[] { soil });
        }
        var soils = Enum.GetValues<SoilType>();
        // Enum.GetValues yields SoilType values in declaration order, which the expected array
        // follows. Wet rain keeps rock and weeds, turns Wet soil into weeds, and leaves Corrupted
        // as it is.
        Assert.Equal(new[] { Wet, Wet, In_the_weeds, Rocky, In_the_weeds, Normal, Corrupted }, soils.Select(s => Rain(Wet, s)));
        // Corrupting rain overrides every soil, and Normal rain wets every soil.
        Assert.All(soils, s => Assert.Equal(Corrupted, Rain(Corrupted, s)));
        Assert.All(soils, s => Assert.Equal(Wet, Rain(Normal, s)));
    }

    [Fact]
    public void EffectsScaleTheSavedStatsAndEndingRestoresThem()
    {
        var go = new GameObject("Tower");
        var tower = go.AddComponent<Tower>();
        tower.enabled = false;
        (tower.damage, tower.fireRate, tower.range) = (10, 1, 4);
        var effects = go.AddComponent<EffectSystem>();
        // One frame lets the effect system record the tower's base stats before any effect
        // applies.
        Engine.Frame();
        var boost = new EffectData { effectName = "Boost", damageModifier = 1.5f, duration = 1 };
        effects.ApplyEffect(boost);
        Assert.Equal(15, tower.damage);
        effects.ApplyEffect(new EffectData { effectName = "Rage", damageModifier = 2, attackSpeedModifier = 3, duration = 2 });
        effects.ApplyEffect(boost); // same name: timer only
        // Damage is 20, not 10×1.5×2 = 30, so modifiers are applied to the saved base stats rather
        // than compounded. Re-applying Boost does not change any stat.
        Assert.Equal((20f, 3f, 4f), (tower.damage, tower.fireRate, tower.range));
        Assert.True(effects.HasEffect("Boost") && effects.HasEffect("Rage"));

        // Boost's timer was reset at time zero, so it ends at 1 s while the 2 s Rage keeps its
        // values.
        Engine.Run(1.1f); // Boost ends, Rage goes on
        Assert.Equal((20f, 3f, 4f), (tower.damage, tower.fireRate, tower.range));
        Assert.True(!effects.HasEffect("Boost") && effects.HasEffect("Rage"));
        Engine.Run(1);
        Assert.Equal((10f, 1f, 4f), (tower.damage, tower.fireRate, tower.range));
        Assert.False(effects.HasEffect("Rage"));
    }

    [Fact]
    public void SupportTowerBuffsPlantsAndSlowsEnemiesUntilTheEffectEnds()
    {
        Load("Game");
        var data = ScriptableObject.CreateInstance<EnemyData>();
        float speed = data.speed;
        // The enemy sits at (1, 0) and the ally at (-1, 0), both within range 2 of the support
        // tower at the origin.
        var enemy = Enemy(new Vector3(1, 0), data);
        var ally = new GameObject("Ally") { layer = LayerMask.NameToLayer("Plants") };
        ally.transform.position = new Vector3(-1, 0);
        ally.AddComponent<CircleCollider2D>();
        var tower = ally.AddComponent<Tower>();
        tower.enabled = false;
        (tower.damage, tower.range) = (3, 2);
        var support = new GameObject("Support").AddComponent<SupportTower>();
        support.effectRange = 2;
        support.buffEffects = new[] { new EffectData { effectName = "Boost", damageModifier = 2, rangeModifier = 1.5f, duration = 1 } };
        support.debuffEffects = new[] { new EffectData { effectName = "Slow", moveSpeedModifier = 0.5f, duration = 1 } };

        Engine.Run(1.1f);
        Assert.Equal((6f, 3f), (tower.damage, tower.range));
        // The shared EnemyData keeps its speed, so the slow applies to a copy held by this enemy
        // alone.
        Assert.Equal((speed / 2, speed), (enemy.GetEnemyData().speed, data.speed)); // only this enemy is slowed
        ally.transform.position = new Vector3(-5, 0); // both leave the aura
        enemy.transform.position = new Vector3(5, 0);
        // Out of range, neither effect is renewed, and after its duration all stats return to
        // base.
        Engine.Run(1.1f);
        Assert.Equal((3f, 2f), (tower.damage, tower.range));
        Assert.Equal(speed, enemy.GetEnemyData().speed);
    }

    [Fact]
    public void MeleeTowerHitsEnemiesInRangeAndKnocksThemBack()
    {
        Load("Game");
        var data = ScriptableObject.CreateInstance<EnemyData>();
        // The near enemy is inside the melee tower's default range and the far one is outside it.
        var near = Enemy(new Vector3(1, 0), data);
        var far = Enemy(new Vector3(3, 0), data);
        var melee = new GameObject("Melee").AddComponent<MeleeTower>();
        melee.enemyLayer = LayerMask.GetMask("Enemy");
        Engine.Frame();
        var hit = near.GetComponent<Health>();
        Assert.Equal(hit.maxHealth - melee.damage, hit.currentHealth);
        Assert.True(near.isKnockedBack);
        Assert.Equal(far.GetComponent<Health>().maxHealth, far.GetComponent<Health>().currentHealth);
        Assert.False(far.isKnockedBack);

        Engine.Run(melee.knockbackTime + 0.1f);
        Assert.False(near.isKnockedBack);
        // Once knockback time passes, the flag clears and velocity is zeroed, leaving the enemy
        // pushed away from the tower.
        Assert.Equal(Vector2.zero, near.GetComponent<Rigidbody2D>().velocity);
        Assert.True(near.transform.position.x > 1.5f);
    }
}
