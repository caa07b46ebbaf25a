/*
 * The kinds of card effect; None comes first, so an effect whose type is never set reads as None.
 */
namespace TarotCardGame.Cards
{
    public enum CardEffectType
    {
        None,
        DealDamage,
        GainBlock,
        DamageOverTime,
        Heal,
        GainMana,
        DrawCards,
        ApplyPassiveToEnemy,
        ApplyPassiveToSelf,
        AttackScaling,
        AlterCardCost,
        TheMoon,
        Temperance,
        DamageIncrease
    }
}
