/*
 * Moves a rocket in two phases: a rise from below ground, then a half-ellipse arc across the
 * target offset, spawning a hit action at the end. Start lowers the Projectile child's start point
 * by undergroundHeight and sizes the rise duration. UpdateLaunch raises the rocket straight up
 * with ease-in timing until launchDuration passes, then hands over to _Update, which follows
 * posAtTime and orients the rocket. OnAnimEvent retargets distance from the owning UCivUnit. With
 * an event helper the hit fires once before a delayed destroy; without one the arc loops.
 */
using UnityEngine;


///<summary>
///parabola
///</summary>
public class TkAnimEventAction_Rocket : TkAnimEventAction 
{
	public GameObject projectilePrefab;
	GameObject projectilePrefabInstance;

	public float hitTargetDestroyDelay;
	public TkAnimEventAction hitTargetAction;

	public bool alignOrientation = true;

	public bool angularMomentumEnable = true;
	public Vector3 angularMomentum = new Vector3(0, 0, 120);

	Transform projectile;
	float time;
	float angle;
	
	Vector3 initVelocity;
	Vector3 projectileStartPos;
	Vector3 projectilePos;
	float totalTime;
	float totalDist;

	/// <summary>
	/// Horizontal vector perpendicular to distance, used as the up hint for LookRotation. For
	/// distance (0,0,20) it is (-20,0,0).
	/// </summary>
	Vector3 distanceCrossUp;

	float launchingSpeed;
	/// <summary>
	/// The default is replaced in Start by a value computed from undergroundHeight, offset and
	/// speed.
	/// </summary>
	float launchDuration = 5;
	bool launching = true;
	bool hitTarget;

	public float undergroundHeight = 5;
	/// <summary>
	/// Raises the arc above the launch object; the hit action is spawned this far below the rocket.
	/// </summary>
	public float offset = 10;
	
	public Vector3 distance = new Vector3(0, 0, 20);
	public float height = 4;
	public float speed = 4.0f;
	public string hitSoundEventName = string.Empty;

	void Start()
	{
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
		projectilePos.y -= undergroundHeight;
		projectileStartPos = projectilePos;

		// Defaults give (5 + 10*2) / 4 = 6.25. UpdateLaunch counts plain deltaTime against this,
		// not deltaTime multiplied by speed.
		launchDuration = (undergroundHeight + offset*2) / speed;

		distanceCrossUp = Vector3.Cross(distance, Vector3.up);

		calcInitVelocity();
	}


	public override bool OnAnimEvent()
	{
		Tk.Log("TkAnimEventAction_Projectile.OnAnimEvent()");
		
		GameObject eventHelperGameObject = eventHelper.gameObject;
		// These early returns leave the name and the timing unchanged.
		if (!eventHelperGameObject) return true;
		Transform eventHelperParent = eventHelperGameObject.transform.parent;
		if (!eventHelperParent) return true;
		UCivUnit u = eventHelperParent.gameObject.GetComponent<UCivUnit>();
		if (u)
		{
			distance = u.attackTargetPosition - u.transform.position;
		}
		
		name += "_" + eventHelper.name;
		calcInitVelocity();
		return true;
	}

	void OnHitTarget()
	{
		TkAnimEventHelper p = eventHelper;
		if (!p)
		{
			p = Tk.GetOrAddComponent<TkAnimEventHelper>(gameObject);
		}

		// There is no once-guard, so in loop mode every pass spawns another hit action.
		if (hitTargetAction != null)
		{
			TkAnimEventAction c = TkAnimEventAction.CreateFromPrefab(hitTargetAction, p, animEvent);
			if (c)
			{
				Vector3 v = projectile.transform.position;
				v.y -= offset;
				c.transform.position = v;
				if (c.positioning.rotation == Positioning.Space.ObjectSpace || c.positioning.rotation == Positioning.Space._Default)
				{
					c.transform.rotation = projectile.transform.rotation;
				}
			}
		}
		
		if (!string.IsNullOrEmpty(hitSoundEventName))
		{
		}
		
	}

	void Update()
	{
		// Without a Projectile child the rise is skipped and only the arc phase runs.
		if (launching && projectile)
		{
			UpdateLaunch();
		}
		else
		{
			_Update();
		}
		
	}

	void UpdateLaunch()
	{
		time += Time.deltaTime;
		if (time > launchDuration)
		{
			launching = false;
			// Resetting time makes the arc start at its first point, where the angle is π.
			time = 0;
			return;
		}

		Vector3 v = projectileStartPos;
		float f = time / launchDuration;
		// f² eases in. With the defaults the rocket is 3.75 higher at f=0.5 and reaches
		// undergroundHeight + offset at the end, which is offset above the child's start height.
		v.y += (f*f) * (undergroundHeight+offset);

		projectile.position = v;
		// Points the rocket's forward axis straight up during the rise.
		projectile.rotation = Quaternion.LookRotation(Vector3.up, distanceCrossUp);
	}


	void _Update()
	{
		if (!projectilePrefabInstance)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		time += Time.deltaTime * speed;
		
		if (eventHelper == null)
		{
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
				
				GameObject.Destroy(this.gameObject, hitTargetDestroyDelay);
			}
			
		}

		
		Vector3 prevPos = projectilePos;
		// posAtTime returns world positions here, unlike the projectile action's offsets from the
		// launch point.
		projectilePos = posAtTime(time);

		if (alignOrientation)
		{
			var v = projectilePos - prevPos;
			if (v.sqrMagnitude > 0)
			{
				projectileRotation = Quaternion.LookRotation(v, distanceCrossUp);
			}
		}
		
		if (angularMomentumEnable)
		{
			projectileRotation *= Quaternion.Euler(angularMomentum * time);
		}
		
		if (projectile)
		{
			projectile.position = projectilePos;
			// Rotation is written only when aligning, so with alignOrientation off the spin is
			// computed but never shown.
			if (alignOrientation)
			{
				projectile.rotation = projectileRotation;
			}
		}
	}
	
	private Quaternion projectileRotation = Quaternion.identity;
	
	/// <summary>
	/// Half ellipse as the angle runs from π to 0: the cosine moves x and z from this transform to
	/// transform + distance, and sine adds height at mid-flight. The offset is added throughout.
	/// With the defaults the relative position goes from (0,10,0) through (0,14,10) to (0,10,20).
	/// </summary>
	Vector3 posAtTime(float t)
	{
		float angle = (1-(t/totalTime)) * Mathf.PI;

		Vector3 v = new Vector3(distance.x/2 * Mathf.Cos(angle), height * Mathf.Sin(angle), distance.z/2 * Mathf.Cos(angle));
		v += transform.position + (distance/2);
		v.y += offset;
		return v;
	}
	
	void calcInitVelocity()
	{
		initVelocity.Set(0, speed, 0);

		// Approximate path length. The defaults give 4π + 20 - 8 ≈ 24.57, so totalTime ≈ 6.14, and
		// with the clock growing by 4 each second the arc lasts about 1.54 seconds.
		totalDist = height*Mathf.PI + distance.magnitude - height*2;
		totalTime = totalDist / speed;
	}
	
	void OnDrawGizmos_Path()
	{
		int lineCount = 16;
		Vector3 p = Vector3.zero;
		Vector3 p1 = Vector3.zero;
		for (int i = 0; i <= lineCount; i++)
		{
			float t = (float)i / lineCount;
			p = p1;
			p1 = posAtTime(t * totalTime);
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
		calcInitVelocity();
		
		Vector3 p0 = transform.position;
		Vector3 p1 = p0 + distance;
		// The target marker is flattened to the launch height.
		p1.y = p0.y;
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
