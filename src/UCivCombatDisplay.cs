/*
 * Plays one combat on the map when the native core asks for it. The core calls ShowCombat with
 * pointers to both units' attributes, and a call from the game thread is queued to the main
 * thread. There a temporary object is built holding one unit model per side. CoShowCombat turns
 * the models to face each other and centres the camera on the defender. The sides then strike in
 * turn, and the core is asked for each hit's damage until it reports a kill. Finally the object is
 * destroyed and the waiting game thread resumes.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Shows a combat the native core orders: a combat unit for each side on its tile, attacking in turn; each hit asks
/// the core for its damage until one side falls. The core then applies the result.
/// </summary>
public class UCivCombatDisplay : MonoBehaviour
{
    /// <summary>Per combat unit; set when its attack hits so that the damage is applied.</summary>
    public class UnitCombatInfo
    {
        /// <summary>
        /// CoShowCombat waits for this to turn true before asking for damage, then clears it. It
        /// sets the flag itself when the unit has no attack animation.
        /// </summary>
        public bool requestCauseDamage;
    }

    /// <summary>True while the core resolves an ordered combat (city-combat mode cannot be cancelled).</summary>
    public static bool mPendingCombat;

    [UCivCppExport]
    static void SetPendingCombat(bool pending)
    {
        mPendingCombat = pending;
    }

    /// <summary>From the game thread, the game thread waits until the combat has been shown.</summary>
    [UCivCppExport]
    static void ShowCombat(IntPtr attacker, IntPtr defender, int attackerGender, int defenderGender)
    {
        // PtrToStructure copies the attributes into managed structs before any queuing, so the
        // lambda below captures those copies and not the pointers.
        UCivUnitAttributes a = TkReflection.PtrToStructure<UCivUnitAttributes>(attacker);
        UCivUnitAttributes d = TkReflection.PtrToStructure<UCivUnitAttributes>(defender);
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            // Unity objects must be created on the main thread, so from the game thread the work
            // is queued. The queued action calls the struct overload directly.
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsUICallback, "ShowCombat", true,
                (Action)(() => ShowCombat(a, d, attackerGender, defenderGender)));
            return;
        }
        ShowCombat(a, d, attackerGender, defenderGender);
    }

    static void ShowCombat(UCivUnitAttributes attacker, UCivUnitAttributes defender, int attackerGender, int defenderGender)
    {
        UCivCombatDisplay display = new GameObject("CombatDisplay").AddComponent<UCivCombatDisplay>();
        UCivUnit[] units = { display.CreateUnit(attacker, attackerGender), display.CreateUnit(defender, defenderGender) };
        display.StartCoroutine(display.CoShowCombat(units));
    }

    UCivUnit CreateUnit(UCivUnitAttributes attributes, int gender)
    {
        UCivUnit unit = UCivUnit.Create(attributes, true, gender, false);
        unit.combatInfo = new UnitCombatInfo();
        unit.transform.parent = transform;
        // The model sits at its tile's world position plus modelOffset. Because the parent object
        // is new, local and world positions match here, so moveTarget becomes the tile point the
        // unit already stands on.
        unit.transform.position = new UCivTilePos(attributes.x, attributes.y).ToWorld() + unit.modelOffset;
        unit.moveTarget = unit.transform.localPosition - unit.modelOffset;
        unit.SetVisible(UCivUnit.EVisibility.All, true);
        return unit;
    }

    IEnumerator CoShowCombat(UCivUnit[] units)
    {
        for (int i = 0; i < 2; ++i)
        {
            // Index 0 is the attacker and index 1 the defender; each model turns toward the other.
            units[i].transform.rotation = Quaternion.LookRotation(units[1 - i].transform.position - units[i].transform.position);
        }
        yield return StartCoroutine(UCivGame.instance.camCtrl.MoveToFocusAndWait(units[1].transform.position));
        bool killed = false;
        // The attacker strikes first. side then alternates 0, 1, 0 … after every hit, and the loop
        // ends only when CauseDamage sets killed.
        for (int side = 0; !killed; side = 1 - side)
        {
            UCivUnit unit = units[side], target = units[1 - side];
            unit.attackTargetPosition = target.transform.position;
            if (unit.HasAnim(UCivAnimationId.Attack))
                unit.animController.PlayAnim(UCivAnimationId.Attack);
            else
                unit.combatInfo.requestCauseDamage = true;
            while (!unit.combatInfo.requestCauseDamage)
            {
                yield return null;
            }
            unit.combatInfo.requestCauseDamage = false;
            // side tells the core which unit struck. After a kill, the target's death animation
            // plays to its end before cleanup.
            CsToCpp_UCivCombatDisplay_CauseDamage(side, ref killed);
            if (killed)
                yield return StartCoroutine(target.PlayAnimAndWait(UCivAnimationId.Death, 0f, null));
        }
        // Destroying this object also removes both unit models, because CreateUnit parented them
        // to it.
        Destroy(gameObject);
        UCivThreadUtil.ResumeGameThread("Combat shown");
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCombatDisplay_CauseDamage(int side, ref bool killed);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCombatDisplay_SetDelegates(_CppDelegates d);

    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_SetPendingCombat(bool pending);
        public CppToCsDelegate_SetPendingCombat SetPendingCombat;

        public delegate void CppToCsDelegate_ShowCombat(IntPtr attacker, IntPtr defender, int attackerGender, int defenderGender);
        public CppToCsDelegate_ShowCombat ShowCombat;

        public void _Init_()
        {
            SetPendingCombat = CppToCs_SetPendingCombat;
            ShowCombat = CppToCs_ShowCombat;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetPendingCombat))]
        static void CppToCs_SetPendingCombat(bool pending)
        {
            UCivCombatDisplay.SetPendingCombat(pending);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_ShowCombat))]
        static void CppToCs_ShowCombat(IntPtr attacker, IntPtr defender, int attackerGender, int defenderGender)
        {
            UCivCombatDisplay.ShowCombat(attacker, defender, attackerGender, defenderGender);
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivCombatDisplay_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
