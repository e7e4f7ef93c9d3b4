/*
 * Dialog for choosing the ammunition and target type of the first gun in the GUI actor's
 * selection. IsInitialized finds the two dropdowns, copies the gun's wouldBeAmmo and
 * wouldBeTargetType, and fills both lists. Each dropdown change maps the chosen text back to an id
 * through Gun's name tables and rebuilds both lists, because the allowed targets depend on the
 * chosen ammo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChangeAmmoDialogView : AbstractView
{
    public Gun gun;
    public int ammo;
    public int targetType;

    Dropdown detailAmmoDropdown;
    Dropdown detailTargetDropdown;

    public ChangeAmmoDialogView()
    {

    }
    public override void IsInitialized()
    {
        base.IsInitialized();

        detailAmmoDropdown = GameObject.Find("Panel/Vert Divider/PanelVert/Ammo Background/Ammo Section/Ammo Dropdown").GetComponent<Dropdown>();
        detailTargetDropdown = GameObject.Find("Panel/Vert Divider/PanelVert/Ammo Background/Target Section/Target Dropdown").GetComponent<Dropdown>();

        // If the selection holds no gun and none was set earlier, the method returns before
        // filling the dropdowns.
        List<Gun> gunsList = vM.game.ww2t.selection.GetGuns(vM.game.ww2t.guiActor, vM.game.ww2t.guiActor);
        if (gunsList.Count > 0)
        {
            gun = gunsList[0];
        }
        if (gun == null)
        {
            return;
        }
        ammo = gun.wouldBeAmmo;
        targetType = gun.wouldBeTargetType;

        UpdateAmmoAndTargetDropdowns();
    }

    public void ClickedAmmoDropdown()
    {
        UpdateGunAmmo();
    }

    public void ClickedTargetDropdown()
    {
        UpdateGunTarget();
    }


    public void UpdateGunAmmo()
    {
        ammo = Gun.AMMO_NAME_TO_ID[detailAmmoDropdown.options[detailAmmoDropdown.value].text];
        UpdateAmmoAndTargetDropdowns();


    }

    public void UpdateGunTarget()
    {
        targetType = Gun.TARGET_NAME_TO_ID[detailTargetDropdown.options[detailTargetDropdown.value].text];
        UpdateAmmoAndTargetDropdowns();

    }

    /// <summary>
    /// Builds the allowed ammo and target lists, each mapping an option name to its dropdown
    /// position, then selects the current choice or falls back to the first entry.
    /// </summary>
    void UpdateAmmoAndTargetDropdowns()
    {
        Dictionary<string, int> ammoOptions = new Dictionary<string, int>();
        Dictionary<string, int> targetOptions = new Dictionary<string, int>();

        if (gun.canFireHE)
        {
            // Each value is the option's position, since Count grows with every Add; a gun that
            // can fire HE and AP gets HE 0, AP 1 and APHE 2.
            ammoOptions.Add(Gun.AMMO_TYPE_HE, ammoOptions.Count);
        }
        if (gun.canFireAP)
        {
            ammoOptions.Add(Gun.AMMO_TYPE_AP, ammoOptions.Count);
            ammoOptions.Add(Gun.AMMO_TYPE_APHE, ammoOptions.Count);
        }
        if (gun.apcrDepletion > 0)
        {
            ammoOptions.Add(Gun.AMMO_TYPE_APCR, ammoOptions.Count);
        }
        if (gun.apdsDepletion > 0)
        {
            ammoOptions.Add(Gun.AMMO_TYPE_APDS, ammoOptions.Count);
        }
        if (gun.heatDepletion > 0)
        {
            // In scenarios, HEAT is offered to Russian guns only from scenario year 1943 on; other
            // nationalities, and every other mode, get it whenever heatDepletion is positive.
            if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
            {
                if (gun.nationality == Scenario.NATIONALITY_RUSSIAN)
                {
                    if (vM.game.ww2t.scenario.year >= 1943)
                    {
                        ammoOptions.Add(Gun.AMMO_TYPE_HEAT, ammoOptions.Count);
                    }
                }
                else
                {
                    ammoOptions.Add(Gun.AMMO_TYPE_HEAT, ammoOptions.Count);
                }
            }
            else
            {
                ammoOptions.Add(Gun.AMMO_TYPE_HEAT, ammoOptions.Count);
            }

        }
        if (gun.smokeDepletion > 0)
        {
            ammoOptions.Add(Gun.AMMO_TYPE_SMOKE, ammoOptions.Count);
        }


        // Targets follow ammo: HE and APHE allow infantry, other non-smoke ammo allows vehicles,
        // and HE and smoke also allow area, so HE gives infantry and area while smoke gives area
        // only.
        if (ammo != Gun.AMMO_SMOKE)
        {
            if (ammo == Gun.AMMO_HE || ammo == Gun.AMMO_APHE)
            {
                targetOptions.Add(Gun.TARGET_TYPE_INFANTRY, targetOptions.Count);
            }
            else
            {
                targetOptions.Add(Gun.TARGET_TYPE_VEHICLE, targetOptions.Count);
            }
        }

        if (ammo == Gun.AMMO_HE || ammo == Gun.AMMO_SMOKE)
        {
            targetOptions.Add(Gun.TARGET_TYPE_AREA, targetOptions.Count);
        }


        detailAmmoDropdown.options.Clear();
        detailTargetDropdown.options.Clear();
        foreach (KeyValuePair<string, int> pair in ammoOptions)
        {
            detailAmmoDropdown.options.Add(new Dropdown.OptionData(pair.Key));
        }
        foreach (KeyValuePair<string, int> pair in targetOptions)
        {
            detailTargetDropdown.options.Add(new Dropdown.OptionData(pair.Key));
        }

        // If the current ammo is not offered, the first option is selected and ammo takes its id;
        // this needs at least one ammo option.
        if (ammoOptions.ContainsKey(Gun.AMMO_TYPES[ammo]))
        {
            detailAmmoDropdown.value = ammoOptions[Gun.AMMO_TYPES[ammo]];
        }
        else
        {
            detailAmmoDropdown.value = 0;
            ammo = Gun.AMMO_NAME_TO_ID[detailAmmoDropdown.options[detailAmmoDropdown.value].text];
        }


        // The target is checked after ammo may have changed, so it is matched against the final
        // ammo; on fallback the gun is refreshed.
        if (targetOptions.ContainsKey(Gun.TARGET_TYPES[targetType]))
        {
            detailTargetDropdown.value = targetOptions[Gun.TARGET_TYPES[targetType]];
        }
        else
        {
            detailTargetDropdown.value = 0;
            targetType = Gun.TARGET_NAME_TO_ID[detailTargetDropdown.options[detailTargetDropdown.value].text];
            gun.Refresh();
        }

        // Setting a Dropdown value that is unchanged does not redraw the caption, so the caption
        // is written directly after the options were replaced.
        detailAmmoDropdown.captionText.text = detailAmmoDropdown.options[detailAmmoDropdown.value].text;
        detailTargetDropdown.captionText.text = detailTargetDropdown.options[detailTargetDropdown.value].text;
    }


    public void OnPointerEnter(string item)
    {
    }
    public void OnPointerExit(string item)
    {
    }

    public override void Log(string log)
    {

    }

    public override void Log(string log, int logType)
    {

    }
}
