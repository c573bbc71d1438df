/// <summary>
/// Enumerations for plants, genes, soil, enemies, items and stats; PlantType picks a gene set in
/// PlantData, and Scenes builds one soil sprite per SoilType name.
/// </summary>
public enum PlantType { potato, carrot, sunflower }

public enum GeneType { Health, SeedFertility, attackRange, attackDamage, attackCooldown }

// SoilTile's sprite list follows this order.
public enum SoilType { Normal, Fertile, Wet, Rocky, In_the_weeds, Arid, Corrupted }

public enum EnemyType { caterpillar, tly, worm, snail }

public enum ItemType { seed, pest_repellent, OneUse }

public enum ItemSoilTreatmentType { None, Waterer, Dehumidifier, Fertilizer, ClearAwayStones, CleanUpRadiation, ClearTheWeeds }

public enum ItemRepellentType { None }

public enum StatType { Damage, AttackSpeed, Range, MoveSpeed }

public enum EffectType { }
