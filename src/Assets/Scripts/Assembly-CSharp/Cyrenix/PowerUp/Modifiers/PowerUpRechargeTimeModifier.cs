/// <summary>
/// Modifier that subtracts rechargeTimeReduction from the power-up's rechargeTime and describes
/// itself with a localised string built from a pluralised seconds count.
/// </summary>
public class PowerUpRechargeTimeModifier : PowerUpModifier
{
    public int rechargeTimeReduction;

    protected override void ModifyInternal(PowerUp powerUp)
    {
        powerUp.rechargeTime -= rechargeTimeReduction;
    }

    protected override string GetLocalisedModifierDescriptionInternal()
    {
        string recharReducitonString = LocalisationManager.GetPluralString(rechargeTimeReduction, "PLURAL_SECOND");
        return LocalisationManager.GetLocalisedString("ID_POWER_UP_UPGRADE_RECHARGE_REDUCTION", recharReducitonString);
    }
}
