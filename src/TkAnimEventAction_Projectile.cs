/*
 * Flies a projectile along a gravity arc from this object across a horizontal offset, and fires a
 * hit action when the flight time runs out. Start finds the child named Projectile, parents an
 * instance of projectilePrefab under it, and computes the launch velocity and flight time.
 * OnAnimEvent replaces distance with the offset from the owning UCivUnit to its attack target,
 * then recomputes the flight. Update advances a clock scaled by speed, places the child on the arc
 * relative to this transform, and turns it. With an event helper the hit fires once and the object
 * is destroyed after a delay; without one the flight loops and the hit fires every loop.
 */
using UnityEngine;


///<summary>
///parabola
///</summary>
public class TkAnimEventAction_Projectile : TkAnimEventAction 
{
	private delegate void HitTargetCallback();

	public bool ignoreLaunchAngle;
	public GameObject projectilePrefab;
	/// <summary>
	/// Lives under the Projectile child. Update destroys this whole object as soon as this is
	/// missing, which includes the case where no prefab was set.
	/// </summary>
	GameObject projectilePrefabInstance;
	
	public float hitTargetDestroyDelay;
	public TkAnimEventAction hitTargetAction;
	/// <summary>
	/// OnHitTarget spawns the hit action only while this is unset, so looping hits do not stack
	/// copies while the first instance exists.
	/// </summary>
	TkAnimEventAction hitTargetActionInstance;

	public bool alignOrientation = true;

	public bool angularMomentumEnable = true;
	public Vector3 angularMomentum = new Vector3(0, 0, 120);

	HitTargetCallback hitTargetCallback;
	/// <summary>
	/// Latches the hit so that, with an event helper present, it fires only once.
	/// </summary>
	bool hitTarget;

	Transform projectile;
	/// <summary>
	/// Flight clock. It grows by deltaTime * speed each frame, so totalTime 5 at speed 4 passes in
	/// 1.25 seconds.
	/// </summary>
	float time;
	float angle;

	Vector3 initVelocity;
	Vector3 projectilePos;
	float totalTime;

	Quaternion startRotation = Quaternion.identity;

	public Vector3 distance = new Vector3(0, 0, 20);
	public float speed = 4.0f;
	public string hitSoundEventName = string.Empty;
	/// <summary>
	/// calcInitVelocity overwrites this when the launch angle is kept, and the value then persists
	/// for later calculations.
	/// </summary>
	float gravity = 9.81f;

	void Start()
	{
		startRotation = transform.rotation;
		projectile = transform.FindChild("Projectile");
		if (projectile == null)
		{
			Tk.Log("Projectile is null in " + Tk.Fullname(this.gameObject));
			return;
		}
		if (projectilePrefab)
		{
			projectilePrefabInstance=GameObject.Instantiate(projectilePrefab, projectile.position, projectile.rotation) as GameObject;
			if (projectilePrefabInstance) {
				projectilePrefabInstance.transform.parent = projectile;
			}
		}
		projectilePos = projectile.position;
		calcInitVelocity();
	}

	void CalculateDistance()
	{
		GameObject eventHelperGameObject = eventHelper.gameObject;
		if (!eventHelperGameObject) return;
		Transform eventHelperParent = eventHelperGameObject.transform.parent;
		if (!eventHelperParent) return;
		// Only a UCivUnit on the helper's parent supplies a target and callback; otherwise
		// distance and the callback keep their previous values.
		UCivUnit u = eventHelperParent.gameObject.GetComponent<UCivUnit>();
		if (u)
		{
			distance = u.attackTargetPosition - u.transform.position;
			hitTargetCallback = new HitTargetCallback(u.OnHitTarget);
		}
	}

	public override bool OnAnimEvent()
	{
		Tk.Log("TkAnimEventAction_Projectile.OnAnimEvent()");
		// The helper name is appended on every call, so repeated events keep lengthening this
		// object's name.
		name += "_" + eventHelper.name;
		CalculateDistance();
		calcInitVelocity();
		return true;
	}

	void OnHitTarget()
	{
		if (!hitTargetActionInstance)
		{
			if (hitTargetAction)
			{
				TkAnimEventHelper helper = eventHelper;
				if (!eventHelper)
				{
					// When there is no event helper, a helper component is added to this object to
					// own the spawned hit action.
					helper = gameObject.AddComponent<TkAnimEventHelper>();
				}
				TkAnimEventAction p = TkAnimEventAction.CreateFromPrefab(hitTargetAction, helper, animEvent);
				if (p)
				{
					hitTargetActionInstance = p;
					p.transform.position = projectile.transform.position;
					// The projectile's heading is copied only for object-space or default
					// rotation; other spaces keep the rotation the prefab gave them.
					if (p.positioning.rotation == Positioning.Space.ObjectSpace || p.positioning.rotation == Positioning.Space._Default)
					{
						p.transform.rotation = projectile.transform.rotation;
					}
				}
			}
		}

		// The callback is set only by CalculateDistance, so looping previews without a unit skip
		// it.
		if (null != hitTargetCallback)
		{
			hitTargetCallback();
		}

		if (!string.IsNullOrEmpty(hitSoundEventName))
		{
		}

	}

	void Update()
	{
		if (!projectilePrefabInstance)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		time += Time.deltaTime * speed;

		if (eventHelper == null)
		{
			// In loop mode the flight is recomputed every frame, so inspector changes to distance
			// or speed show up at once; time restarts at zero after each landing.
			calcInitVelocity();
			if (time > totalTime)
			{
				time = 0;
				OnHitTarget();
			}
		}
		else
		{
			if (!hitTarget && time > totalTime)
			{
				hitTarget = true;
				OnHitTarget();
				
				// Disable particle render
				var ps=projectile.GetComponentsInChildren<ParticleSystem>();
				foreach(var p in ps)
				{
					p.enableEmission=false;
				}

				// The delayed destroy lets particles already emitted finish, because emission was
				// turned off above.
				GameObject.Destroy(this.gameObject, hitTargetDestroyDelay);
			}

		}


		Vector3 prevPos = projectilePos;
		// The arc is offset from this transform's current position, so moving the object moves the
		// whole flight with it.
		projectilePos = transform.position + posAtTime(time);

		if (alignOrientation)
		{
			var v = projectilePos - prevPos;
			// A zero step would give LookRotation no direction, so the last heading is kept.
			if (v.sqrMagnitude > 0)
			{
				projectileRotation = Quaternion.LookRotation(v);
			}
		}
		else
		{
			// Set projectile to original rotation.
			projectileRotation = startRotation;
		}

		if (angularMomentumEnable)
		{
			// Spin grows with the clock. The default (0,0,120) gives 120 degrees about z per clock
			// unit, which is 600 degrees at totalTime 5.
			projectileRotation *= Quaternion.Euler(angularMomentum * time);
		}

		if (projectile)
		{
			projectile.position = projectilePos;
			projectile.rotation = projectileRotation;
		}
	}

	private Quaternion projectileRotation = Quaternion.identity;

	/// <summary>
	/// Ballistic position relative to the launch point: initVelocity * t, with 0.5 * gravity * t²
	/// taken off y. For distance (0,0,20), speed 4 and ignoreLaunchAngle, initVelocity is
	/// (0,24.525,4), so t=2.5 gives y≈30.66, z=10, and t=5 gives y=0, z=20.
	/// </summary>
	Vector3 posAtTime(float t)
	{
		Vector3 v = initVelocity * t;
		v.y -= 0.5f * gravity * t * t;
		return v;
	}






	void calcInitVelocity()
	{
		var d = distance;
		// Dropping y means the arc always ends at launch height, whatever the target's height.
		d.y = 0;

		// Flight time is the horizontal length divided by speed, so horizontal velocity equals
		// speed. For example, 20/4 gives 5.
		totalTime = Mathf.Abs(TkMath.Div(d.magnitude, speed));
		// v = s / t
		initVelocity = d / totalTime;

		if (ignoreLaunchAngle)
		{
			// With vy = g*T/2, the height vy*t - g*t²/2 returns to zero exactly at t = T.
			initVelocity.y = (gravity * totalTime) / 2;
		}
		else
		{
			// Adopt the original launch angle.

			Vector3 xzAxisDir = transform.forward;
			xzAxisDir.y = 0;

			float forwardTanA = 0;
			
			if (xzAxisDir.magnitude>0)
			{
				// Tangent of the forward pitch. A forward vector 45 degrees up gives 1.
				forwardTanA = transform.forward.y/xzAxisDir.magnitude;
			}
			else
			{
				// A forward vector pointing straight up or down has no horizontal part, so the
				// tangent of 75 degrees (about 3.73) is used instead.
				forwardTanA = Mathf.Tan(Mathf.Deg2Rad*75);
			}
			
			// Horizontal speed is already speed, so vy = speed * tan keeps the launch direction
			// matching the forward pitch.
			initVelocity.y = speed*forwardTanA;
			
			// Gravity is solved so the arc lands at totalTime. For example, speed 4, tan 1 and T 5
			// give vy 4 and gravity 1.6.
			gravity = (2*initVelocity.y)/totalTime;
		}
	}

	void OnDrawGizmos_Path()
	{
		int lineCount = 16;
		Vector3 p = Vector3.zero;
		Vector3 p1 = Vector3.zero;
		// Seventeen samples from t=0 to totalTime draw sixteen segments; the first sample only
		// seeds the first line.
		for (int i = 0; i <= lineCount; i++)
		{
			float t = (float)i / lineCount;
			p = p1;
			p1 = posAtTime(t * totalTime) + transform.position;
			if (i > 0)
			{
				Gizmos.DrawLine(p, p1);
			}
		}
	}



	void OnDrawGizmosSelected()
	{
	}
	
	void OnDrawGizmos()
	{
		// Recomputing here makes the gizmo follow inspector edits in the editor, and it rewrites
		// gravity as a side effect.
		calcInitVelocity();
		
		Vector3 p0 = transform.position;
		// The red marker uses the full distance including y, while the drawn arc ends at launch
		// height.
		Vector3 p1 = p0 + distance;
		Vector3 extent = new Vector3(1, 1, 2);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, extent);
		Gizmos.matrix = Matrix4x4.identity;
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(p1, 0.5f);
		Gizmos.DrawLine(p0, p1);
		
		if (projectile)
		{
			Gizmos.color = Color.green;
			Gizmos.matrix = projectile.localToWorldMatrix;
			Gizmos.DrawWireCube(Vector3.zero, extent * 0.8f);
			Gizmos.matrix = Matrix4x4.identity;
		}
		
		Gizmos.color = Color.green;
		OnDrawGizmos_Path();
		
		Gizmos.color = Color.white;
		
		Gizmos.color = Color.white;
	}
}
