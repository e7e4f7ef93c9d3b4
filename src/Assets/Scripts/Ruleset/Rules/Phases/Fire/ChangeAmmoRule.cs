// the ammunition and target type a Gun would fire with (chosen in the Change Ammo dialog)
public class ChangeAmmoRule : AbstractPhaseRule
{
    /// <summary>
    /// Set by Test and read by Command_ChangeAmmo; it refers to the selected gun only right after
    /// Test returned true.
    /// </summary>
    private Gun gun;

    public ChangeAmmoRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base(phase_)
    {
        priority = 160;
        ww2tEvent = ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", "Change Ammo &\nTarget Type");
            tooltip = "Change ammunition and target type of the selected Gun";
        }
        else
        {
            vM.Display("DisableButton", "Change Ammo &\nTarget Type");
        }
        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Cleared on every test so a gun from an earlier selection is never reused; only a
        // selection with exactly one gun qualifies.
        gun = null;
        if (canDo && ww2t.selection.GetGuns(actor, actor).Count == 1)
        {
            gun = ww2t.selection.GetGuns(actor, actor)[0];
        }
        if (canDo && gun == null)
        {
            tooltip = Tooltip.TOOLTIP_CHANGE_AMMO;
            canDo = false;
        }
        // Reached only with gun non-null, because the previous check clears canDo whenever gun is
        // null.
        if (canDo && !gun.isPossessed)
        {
            tooltip = Tooltip.TOOLTIP_WEAPON_UNPOSSESSED;
            canDo = false;
        }
        return canDo;
    }

    public bool Command_ChangeAmmo(string actor, string ammo, string targetType)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            // The parsed numbers are used below as indexes into Gun.AMMO_TYPES and
            // Gun.TARGET_TYPES, so they must lie within those arrays.
            gun.wouldBeAmmo = int.Parse(ammo);
            gun.wouldBeTargetType = int.Parse(targetType);
            gun.Refresh();
            vM.Log("Gun #" + gun.id + " would fire " + Gun.AMMO_TYPES[gun.wouldBeAmmo] + " at " + Gun.TARGET_TYPES[gun.wouldBeTargetType]);
            // Re-tests the phase so the buttons reflect the gun's new settings.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return canDo;
    }

    public bool Command_AskCanChangeAmmo(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
