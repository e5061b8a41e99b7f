using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The advisor view (holds the UCivAdvisorMenu) and the 3D advisor or leader model that menus
/// and advice show.
/// </summary>
public class UCivUIAdvisorView : UCivUIBaseView
{
    /// <summary>Where the model stands while it speaks in this view.</summary>
    public Transform modelRoot;

    static GameObject mModel;
    static UCivAdvisor mModelId = UCivAdvisor.COUNT;
    static int mAnimSeq;

    /// <summary>
    /// Shows the model of id (Resources/Advisors/&lt;id&gt;) and plays anims in order, the last
    /// one looping; COUNT hides it. inView stands it in the advisor view, else at the scene root.
    /// </summary>
    public static void ShowAdvisorModel(UCivAdvisor id, bool inView, params string[] anims)
    {
        mAnimSeq++;
        if (id != mModelId || !mModel)
        {
            if (mModel)
            {
                Destroy(mModel);
            }
            mModel = null;
            mModelId = id;
            if (id == UCivAdvisor.COUNT)
            {
                return;
            }
            if ((int)id >= UCiv_AdvisorButton.ADVISOR_OFF_SET)
            {
                UCivAdvisorMenu.mLastAdvisor = id;
            }
            mModel = Tk.LoadGameObject("Advisors/" + id);
            if (!mModel)
            {
                Tk.LogWarning("Advisor model Advisors/" + id + " is not in the project");
                return;
            }
            mModel.name = "AdvisorModel";
        }
        UCivUIAdvisorView view = inView ? UCivGameUI.instance.viewGroup.AdvisorView.GetView() : null;
        mModel.transform.parent = view && view.modelRoot ? view.modelRoot : null;
        Tk.ResetLocalTransform(mModel.transform);
        mModel.SetActive(true);
        Animation anim = mModel.GetComponent<Animation>();
        if (anim && anims.Length > 0)
        {
            UCivGameUI.instance.StartCoroutine(PlayAnims(anim, anims, mAnimSeq));
        }
    }

    /// <summary>
    /// The gamepad moves over the OK button and the items under grid (the research items while a
    /// choice is pending); A taps the one in focus.
    /// </summary>
    public void RegisterPadList(GameObject okButton, Transform grid)
    {
        List<GameObject> objects = new List<GameObject> { okButton };
        if (grid)
        {
            foreach (Transform item in grid)
            {
                objects.Add(item.gameObject);
            }
        }
        NavigationList list = new NavigationList();
        list.navVertJoyKey = defaultNavVertJoyKeys;
        list.navHoriJoyKey = defaultNavHoriJoyKeys;
        list.actionKeys = defaultActionKeys;
        list.objects = objects.ToArray();
        list.onActionKeyPressed = (key, go) =>
        {
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        };
        RegisterNavigationList(list, true);
    }

    static IEnumerator PlayAnims(Animation anim, string[] anims, int seq)
    {
        for (int i = 0; i < anims.Length; i++)
        {
            if (!anim || seq != mAnimSeq)
            {
                yield break;
            }
            AnimationState state = anim[anims[i]];
            if (state == null)
            {
                Tk.LogWarning("Advisor model has no animation " + anims[i]);
                continue;
            }
            bool last = i == anims.Length - 1;
            state.wrapMode = last ? WrapMode.Loop : WrapMode.Once;
            anim.Play(anims[i]);
            while (!last && anim && anim.isPlaying)
            {
                yield return null;
            }
        }
    }
}
