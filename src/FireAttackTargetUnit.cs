/*
 * Computes the modifiers for one target unit: a fire power modifier for concealment, an FFNAM DRM,
 * and a separate DRM depending on the location the unit is seen in, covering TEM, factory TEM, WA,
 * crest or entrenchment, and gun shield.
 */
using UnityEngine;

public class FireAttackTargetUnit {

    public Unit unit;
    public FPM fpm;
    public DRM drm;
    public DRM losDependentDRM;
    private FireAttackTarget fireAttackTarget;

    public FireAttackTargetUnit(FireAttackTarget fireAttackTarget_, Unit unit_, Location losLocation) {

        fireAttackTarget = fireAttackTarget_;
        unit = unit_;

        // Target DRMs and FPMs

        // FPM Target FPM
        fpm = new FPM();
        if (unit.IsConcealed()) {
            fpm.SetModifier(FPModifier.CONCEALED());
        }

        // DRM Target DRM
        drm = new DRM();
        // # FFNAM
        if (!unit.isAssaulting && fireAttackTarget.fireAttack.ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT) {
            if (
                fireAttackTarget.fireAttack.type == FireAttackType.FirstFire ||
                fireAttackTarget.fireAttack.type == FireAttackType.ThrownDC) {
                if (!fireAttackTarget.movingStack.HasTrenchMovedDuringLastMove() && !fireAttackTarget.isAimedAtHexSide) {
                    drm.SetModifier(DRModifier.FFNAM());
                }
            }
        }

        // Target DRMs and FPMs mixed with LOS Location
        // # TEM (and more)
        losDependentDRM = new DRM();

        losDependentDRM.SetModifier(DRModifier.TEM(losLocation.GetTEM()));
        if (losLocation.terrain.Is(typeof(FactoryBuilding))) {
            losDependentDRM.SetModifier(DRModifier.TEM_FACTORY(unit.location.GetTEM(true)));
        }

        if (unit.hasWA) {
            losDependentDRM.SetModifier(DRModifier.TEM_WA(2));
        }

        // Crest wins: an entrenched unit with crest status gets only the crest modifier.
        if (unit.hasCrestStatus) {
            losDependentDRM.SetModifier(DRModifier.TEM_CREST(2));
        } else if (unit.isEntrenched) {
            losDependentDRM.SetModifier(DRModifier.TEM_ENTRENCHED(2));
        }

        // Gun shield needs a good order crew with at least one gun, under any attack type except
        // FirstFire.
        if (unit.Is(typeof(Crew)) && unit.IsInGoodOrder() && fireAttackTarget.fireAttack.type != FireAttackType.FirstFire) {
            Crew crew = (Crew)unit;
            if (crew.guns.Count > 0) {
                // Crew position
                losDependentDRM.SetModifier(DRModifier.GUN_SHIELD());
            }
        }
    }
}
