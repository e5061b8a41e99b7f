/*
 * Slides the clip offset of the logo panel from 0 toward 780 to show loading progress, by a fixed
 * step each frame in Update and directly through SetProgress. With loadingTime 2, each frame adds
 * 780/120 = 6.5, which reaches 780 after 120 frames.
 */
using UnityEngine;

public class UCivUILoadingView : UCivUIBaseView
{
	public GameObject softLogo;
	private float m_iXOffset;
	public float loadingTime = 2;		//By Default
	private float frameStep;
	private float m_fullOffset = 780;
	private float m_fOffset;

	void Start () {
		if(loadingTime<=0)
			m_fOffset = 0;
		else
		{
			m_iXOffset = softLogo.GetComponent<UIPanel>().finalClipRegion.x;
			frameStep = m_fullOffset/(60*loadingTime);
			m_fOffset = 0;
		}
		softLogo.GetComponent<UIPanel>().clipOffset = new Vector2(m_fOffset,0);
	}

	public void SetProgress(float progress)
	{
		// Progress 0.5 sets the offset to 390 at once; later Update calls keep stepping on from
		// there.
		m_fOffset = progress * m_fullOffset;
		softLogo.GetComponent<UIPanel>().clipOffset = new Vector2(m_fOffset,0);
	}

	public override void Update()
	{
		if(loadingTime>0)
		{
			if(m_fOffset <m_fullOffset)
			{
				m_fOffset += frameStep;
				softLogo.GetComponent<UIPanel>().clipOffset = new Vector2(m_fOffset,0);
			}
		}
	}
}
