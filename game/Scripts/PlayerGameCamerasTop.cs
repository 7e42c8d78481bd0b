/*
 * Moves a rig of up to five cameras that orbits the player agent found through Stage.instance.
 * Update times frames in real time and waits until an agent exists. In third-person mode it then
 * turns the orbit angle from the camera joystick, picks a spot distanceZ out and heightY up, and
 * pulls that spot in when the nav mesh shows rising ground. It then eases the rig toward that
 * spot. DoZoomTo runs the same placement once and hands the move to a cutscene, and save and load
 * keep the rig transform, angle and position.
 */
using UnityEngine;
using System.Collections;

public class PlayerGameCamerasTop : PlayerGameCameras
{
	public Camera rayCamera;
	public Camera meshCamera;
	public Camera charactersCamera;
	public Camera overlaysCamera;
	public Camera skyboxCamera;

	public int raycastLayer;
	public bool testGui;

	public float lockCameraTimeout3p = 0.2f;

	public override Camera mainCamera{
		get{
			return meshCamera;
		}
	}
	
	/// <summary>
	/// With camerasOnly, only the cameras' enabled flags change and the rig object is forced
	/// active, so Update keeps running; otherwise the whole object is switched on or off.
	/// </summary>
	public override void SetActive(bool v, bool camerasOnly = true)
	{
		if(camerasOnly)
		{
			if(mainCamera)
			{
				mainCamera.enabled = v;
			}
			if(meshCamera)
			{
				meshCamera.enabled = v;
			}
			if(charactersCamera)
			{
				charactersCamera.enabled = v;
			}
            if (overlaysCamera)
            {
    			overlaysCamera.enabled = v;
            }
			if(skyboxCamera)
			{
				skyboxCamera.enabled = v;
			}
            if (rayCamera)
			{
				rayCamera.enabled = v;
			}


            gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(v);
		}
	}
	
	/// <summary>
	/// Start copies these defaults into the private working fields, and ZoomDefault passes the
	/// distance, height and look offset back to DoZoomTo.
	/// </summary>
	public float defaultDistanceZ = 8;
	public float defaultHeightY = 7;
	public float defaultMoveXSpeed = 10;
	public float defaultMoveZSpeed = 10;
	public float defaultMoveYSpeed = 5;

	public float defaultRotation;

	public Vector3 defaultLookAtTargetOffset = new Vector3 (0, 1.5f, 0);


	/// <summary>
	/// The tags must match those SaveGameData writes. A missing transform tag logs an error and
	/// leaves all state untouched; otherwise the targets are set equal to the loaded values, so no
	/// easing follows a load.
	/// </summary>
	public override void LoadGameData(ES2Reader es2reader)
	{
		if(!es2reader.TagExists("PlayerCamerasTransform"))
		{
			Debug.LogError("Saved data not found for PlayerCameras!");
			return;
		}
		es2reader.Read<Transform>("PlayerCamerasTransform", transform);
		
		cur_Rot = es2reader.Read<float>("PlayerCamerasCurRot");
		cur_Pos = es2reader.Read<Vector3>("PlayerCamerasCurPos");
		
		targ_Pos = cur_Pos;
		targ_Rot = cur_Rot;
	}
	
	public override void SaveGameData(ES2Writer es2writer)
	{
		es2writer.Write<Transform>(transform, "PlayerCamerasTransform");
		
		es2writer.Write<float>(cur_Rot, "PlayerCamerasCurRot");
		es2writer.Write<Vector3>(cur_Pos, "PlayerCamerasCurPos");
	}

	
	/// <summary>
	/// Seeding _timeAtLastFrame keeps the first Update's delta from spanning all the time since
	/// startup. The loop only waits, one end of frame at a time, until GameUI.instance exists.
	/// </summary>
	IEnumerator Start()
	{
		targ_lookAtTargetOffset = defaultLookAtTargetOffset;
		cur_lookAtTargetOffset = defaultLookAtTargetOffset;
		
		cur_Rot = targ_Rot = defaultRotation;
		
		
		distanceZ = defaultDistanceZ;
		heightY = defaultHeightY;
		moveXSpeed = defaultMoveXSpeed;
		moveYSpeed = defaultMoveYSpeed;
		moveZSpeed = defaultMoveZSpeed;
		
		_timeAtLastFrame = Time.realtimeSinceStartup;
        while(GameUI.instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
	}
	
	/// <summary>
	/// Wraps the angle into [0, 360), so -30 becomes 330, and sets the current angle too, which
	/// makes the turn instant with no easing.
	/// </summary>
	public override void RotateTo(float angles)
	{
        targ_Rot = Mathf.Repeat(angles, 360);
        cur_Rot = targ_Rot;
	}
	
	/// <summary>
	/// Moves only the target angle and lets LerpAngleVal ease toward it. Only one 360 step is
	/// removed, so the result stays in [0, 360) only while the added angle is under 360 in size;
	/// for example 350 plus 20 gives 10.
	/// </summary>
	public override void Rotate(float angles)
	{
		targ_Rot += angles;
		
		if(targ_Rot >= 360)
		{
			
			targ_Rot = targ_Rot - 360;
		}
		else if(targ_Rot < 0)
		{
			targ_Rot = 360 + targ_Rot;
		}
	}


	
	private bool attachedToPlayerAgent;
	
	private float moveXSpeed = 0;
	private float moveZSpeed = 0;
	private float moveYSpeed = 0;
	private float distanceZ = 0;
	private float heightY = 0;
	
	private float curDist = 0;
	
	private float targ_Rot = 0;
	private float cur_Rot = 0;
	
	private Vector3 targ_Pos;
	private Vector3 cur_Pos;
	
	private Vector3 targ_lookAtTargetOffset;
	private Vector3 cur_lookAtTargetOffset;
	
	
	/// <summary>
	/// The mesh camera's world pose is read before its local pose is zeroed, because zeroing moves
	/// it onto the rig. In path mode the rig then takes that pose, so the view does not jump, and
	/// every child camera ends at the rig's origin and facing.
	/// </summary>
	protected override void UpdateCameraPositions()
	{
		Vector3 oldPos = meshCamera.transform.position;
		Quaternion oldRot = meshCamera.transform.rotation;
		
		if(meshCamera)
		{
			meshCamera.transform.localPosition = Vector3.zero;
		}
		if(overlaysCamera)
		{
			overlaysCamera.transform.localPosition = Vector3.zero;
		}
		if(charactersCamera)
		{
			charactersCamera.transform.localPosition = Vector3.zero;
		}
		if(skyboxCamera)
		{
			skyboxCamera.transform.localPosition = Vector3.zero;
		}
		if(rayCamera)
		{
			rayCamera.transform.localPosition = Vector3.zero;
		}
		
		if(meshCamera)
		{
			meshCamera.transform.localRotation = Quaternion.identity;
		}	
		if(overlaysCamera)
		{
			overlaysCamera.transform.localRotation = Quaternion.identity;
		}	
		if(charactersCamera)
		{
			charactersCamera.transform.localRotation = Quaternion.identity;
		}	
		if(skyboxCamera)
		{
			skyboxCamera.transform.localRotation = Quaternion.identity;
		}	
		if(rayCamera)
		{
			rayCamera.transform.localRotation = Quaternion.identity;
		}
				
		if(viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController)
		{
			transform.rotation = Quaternion.identity;
		}
		else if(viewMode == PlayerGameCameras.CamViewMode.followPath)
		{
			transform.position = oldPos;
			transform.rotation = oldRot;
		}
	}
	
	/// <summary>
	/// Within 0.1 degrees the angle snaps and the speed resets to 120 degrees per second. Otherwise
	/// it turns along the shorter arc while the speed grows 180 per second, reaching 210 after half
	/// a second. A step can pass 360 or 0, for example 358 to 362, hence the wrap to 2.
	/// </summary>
	void LerpAngleVal() 
	{
		if(Mathf.Abs(Mathf.DeltaAngle(targ_Rot, cur_Rot)) < 0.1f)
		{
			cur_Rot = targ_Rot;
			curAngleSpeed = 120.0f;
		}
		else
		{
			cur_Rot = Mathf.MoveTowardsAngle(cur_Rot, targ_Rot, curAngleSpeed * _deltaTime);
			curAngleSpeed += 180.0f * _deltaTime;
		}
		
		if(cur_Rot >= 360)
		{
			cur_Rot -= 360;
		}
		else if(cur_Rot < 0)
		{
			cur_Rot += 360;
		}
	}
	
	private float curAngleSpeed = 120.0f;

	/// <summary>
	/// Each axis moves at its own speed, so with the defaults y (5 per second) can arrive after x
	/// and z (10 per second). The look offset drifts at 0.75 per second, and _target must already
	/// be set.
	/// </summary>
	void LerpCamPos()
	{
		cur_Pos.x = Mathf.MoveTowards(cur_Pos.x, targ_Pos.x, moveXSpeed * _deltaTime);
		cur_Pos.y = Mathf.MoveTowards(cur_Pos.y, targ_Pos.y, moveYSpeed * _deltaTime);
		cur_Pos.z = Mathf.MoveTowards(cur_Pos.z, targ_Pos.z, moveZSpeed * _deltaTime);


		cur_lookAtTargetOffset = Vector3.MoveTowards(cur_lookAtTargetOffset, targ_lookAtTargetOffset, 0.75f * _deltaTime);
		
		
		transform.position = cur_Pos;
		transform.LookAt(_target.transform.position + cur_lookAtTargetOffset, Vector3.up);
	}
	
	/// <summary>
	/// Takes the sign of the 2D cross product of (p2 - p1) and (test - p1), which is true only when
	/// testPt lies strictly left of the line from p1 to p2. For p1 (0,0), p2 (8,7) and test (4,5)
	/// it gives 8·5 - 7·4 = 12, so true.
	/// </summary>
	public bool isLeft( Vector2 linePt1, Vector2 linePt2, Vector2 testPt ) 
	{
		return ((linePt2.x - linePt1.x) * (testPt.y - linePt1.y) - (linePt2.y - linePt1.y) * (testPt.x - linePt1.x)) > 0;
	}

	
	public override void ZoomDefault(float delay, float duration, bool pause, System.Action onComplete = null)
	{
		DoZoomTo(delay, duration, defaultLookAtTargetOffset, defaultDistanceZ, defaultHeightY, pause, onComplete);
	}

	
	public override void ZoomTo(float delay, float duration, Vector3 lookOffst, float distZ, float htY, bool pause, System.Action onComplete = null)
	{
		DoZoomTo(delay, duration, lookOffst, distZ, htY, pause, onComplete);
	}


	/// <summary>
	/// Computes, once, the same placement as Update's third-person branch, but sets curDist
	/// outright instead of easing it. It then plays a cutscene from the current pose to the result.
	/// </summary>
	void DoZoomTo(float delay, float duration, Vector3 lookOffst, float distZ, float htY, bool pause, System.Action onComplete)
	{
		float sinY;
		float cosY;
		
		// The factor is π/180, which converts the angle from degrees to radians; sinY and cosY
		// then place points around the target at x += d·sinY and z += d·cosY.
		PlayerGameCameras.FastSinCos(((cur_Rot) * 0.0174532924F), out sinY, out cosY);
		
		distanceZ = distZ;
		heightY = htY;
		curDist = distanceZ;
		
		targ_lookAtTargetOffset = lookOffst;
		

		Vector3 startPos = transform.position;
		Vector3 nextPos = _target.transform.position;
		Vector3 finalPos = _target.transform.position;
		Vector3 targObj = _target.transform.position + lookOffst;

		nextPos.z += distanceZ * cosY;
		nextPos.x += distanceZ * sinY;
		
		bool finalPosChanged = false;

		if(!Stage.instance.playerAgent.wasPlacedOnNavMesh)
		{
			Stage.instance.playerAgent.PlaceAgentOnNavMesh(true, 50);
		}
		
		NavMeshHit hit;


		// Traces along the nav mesh from the agent toward the unobstructed spot. A true result
		// means the trace stopped early, and hit.distance is how far it got.
		if(Stage.instance.playerAgent.wasPlacedOnNavMesh && Stage.instance.playerAgent.navAgent.Raycast(nextPos, out hit))
		{
			Vector3 testPos = _target.transform.position;
			testPos.z += hit.distance * cosY;
			testPos.x += hit.distance * sinY;
			testPos.y += heightY;
			
			NavMeshHit hit2;
			
			if(NavMesh.SamplePosition(testPos, out hit2, 3.0f, -1))
			{
				Vector2 hitXZ = new Vector2(_target.transform.position.x, _target.transform.position.z);
				Vector2 hitXZ2 = new Vector2(hit2.position.x, hit2.position.z);
				
				float hDist = Vector2.Distance(hitXZ, hitXZ2);
				
				// In a vertical plane, with x as horizontal distance and y as height, this asks
				// whether the ground found lies above the line from the target to the default spot
				// (distanceZ out, heightY up). With target y 0, 8 out, 7 up and ground 4 out and 5
				// high it does, so the camera comes in to 4 and sits 1.5 above the ground at 6.5.
				if(isLeft(new Vector2(0, _target.transform.position.y), new Vector2(distanceZ, heightY + _target.transform.position.y), new Vector2(hDist, hit2.position.y)))
				{
					finalPosChanged = true;
					curDist = hDist;
					
					
					finalPos.y = hit2.position.y + 1.5f;
				}
			}
		}

		
		if(!finalPosChanged)
		{
			finalPos.z += curDist * cosY;
			finalPos.x += curDist * sinY;
			finalPos.y += heightY;
		}
		else
		{
			finalPos.z += curDist * cosY;
			finalPos.x += curDist * sinY;

			Ray r = new Ray(_target.transform.position, finalPos - _target.transform.position);
			
			// A pulled-in spot nearer the target than the default straight-line reach (√(8² + 7²)
			// ≈ 10.63) is pushed out along the same ray to that reach. For example, (4 out, 6.5
			// up) at about 7.63 becomes about (5.57 out, 9.05 up).
			float maxDist = Mathf.Sqrt((distanceZ * distanceZ) + (heightY * heightY));
			
			if(Vector3.Distance(finalPos, _target.transform.position) < maxDist)
			{
				finalPos = r.GetPoint(maxDist);
			}
		}

		Quaternion startRot = Quaternion.LookRotation(transform.forward, Vector3.up);
		Quaternion finalRot = Quaternion.LookRotation(targObj - finalPos, Vector3.up);
		
		// When this callback runs, it stores the end spot as both current and target position and
		// sets the look offset, so Update resumes from where the zoom ended. Then onComplete runs
		// if one was given.
		CutsceneController.NewCustscene<ZoomToCutsceneController>(() =>
		                                                          {
			cur_Pos = finalPos;
			targ_Pos = finalPos;
			cur_lookAtTargetOffset = targ_lookAtTargetOffset = lookOffst;

			if(onComplete != null)
				onComplete();
		}).Do(delay, duration, startPos, finalPos, startRot, finalRot, pause);

	}
	
	
	
	/// <summary>
	/// Uses real-time timing, which Time.timeScale does not affect, so easing continues even at a
	/// time scale of zero.
	/// </summary>
	private float _timeAtLastFrame = 0.0f;
	private float _timeAtCurrentFrame = 0.0f;
	private float _deltaTime = 0.0f;

	
	void Update() 
	{
		_timeAtCurrentFrame = Time.realtimeSinceStartup;
		_deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
		_timeAtLastFrame = _timeAtCurrentFrame;
		
	    if(!attachedToPlayerAgent)
		{
			if(Stage.instance.playerAgent != null)
			{
				attachedToPlayerAgent = true;
				
				if(meshCamera)
				{
					meshCamera.gameObject.SetActive(true);
				}
				if(charactersCamera)
				{
					charactersCamera.gameObject.SetActive(true);
				}
				if(overlaysCamera)
				{
					overlaysCamera.gameObject.SetActive(true);
				}
				if(skyboxCamera)
				{
					skyboxCamera.gameObject.SetActive(true);
				}
				if(rayCamera)
				{
					rayCamera.gameObject.SetActive(true);
				}
				
				_target = Stage.instance.playerAgent.transform;
			}
			else
			{
				return;
			}
		}
		
		if(viewMode == PlayerGameCameras.CamViewMode.manualCoroutineBasedControl)
		{
			return;
		}
		
		if(viewMode == PlayerGameCameras.CamViewMode.followThisTransform)
		{
			transform.position = _target.position;
			transform.rotation = _target.rotation;
		}
		else if(viewMode == PlayerGameCameras.CamViewMode.followPath)
		{
			return;
		}
		else if(viewMode == PlayerGameCameras.CamViewMode.followThirdPersonController)
		{
            if (!Stage.instance.playerAgent.navAgent.enabled)
            {
				return;
			}
			
			if(GameUI.instance != null)
			{
				Vector2 vec = GameUI.instance.camJoystick.position;
				if (vec.x != 0.0)
				{
					// Uses scaled Time.deltaTime and snaps through RotateTo, so a stick x of 0.5
					// at 60 frames per second turns 3 degrees a frame.
					RotateTo (targ_Rot + vec.x * 360 * Time.deltaTime);
				}

				if(Mathf.Abs(vec.x) >= 0.001f && Mathf.Abs(vec.y) >= 0.001f)
				{
					EntityEventListener.DistributeEvent(RFMNotifications.OnCameraMoved, string.Empty);
				}
			}
			
			// A zero vector is taken as unset, so the first easing starts from the pre-spawn
			// camera's position.
			if(cur_Pos == Vector3.zero)
			{
				cur_Pos = Stage.instance.stageStartPreSpawnCamera.transform.position;
			}
			
			float distToGround = 0.0f;
			
			
			float sinY;
			float cosY;
			
			// Sine and cosine come from cur_Rot before LerpAngleVal advances it, so this frame's
			// spot uses last frame's angle.
			PlayerGameCameras.FastSinCos(((cur_Rot) * 0.0174532924F), out sinY, out cosY);
			
			
			LerpAngleVal();

		    
			Vector3 camTarg = _target.transform.position;
			
			camTarg.z += distanceZ * cosY;
			camTarg.x += distanceZ * sinY;

			distToGround = distanceZ;


			Vector3 finalPos = _target.transform.position;
			
			bool finalPosChanged = false;

			if(!Stage.instance.playerAgent.wasPlacedOnNavMesh)
			{
				Stage.instance.playerAgent.PlaceAgentOnNavMesh(true, 50);
			}
			
			NavMeshHit hit;
			
			if(Stage.instance.playerAgent.wasPlacedOnNavMesh && Stage.instance.playerAgent.navAgent.Raycast(camTarg, out hit))
			{
				Vector3 testPos = _target.transform.position;
				testPos.z += hit.distance * cosY;
				testPos.x += hit.distance * sinY;
				testPos.y += heightY;
				
				NavMeshHit hit2;
				
				if(NavMesh.SamplePosition(testPos, out hit2, 3.0f, -1))
				{
					Vector2 hitXZ = new Vector2(_target.transform.position.x, _target.transform.position.z);
					Vector2 hitXZ2 = new Vector2(hit2.position.x, hit2.position.z);
					
					float hDist = Vector2.Distance(hitXZ, hitXZ2);

					if(isLeft(new Vector2(0, _target.transform.position.y), new Vector2(distanceZ, heightY +  _target.transform.position.y), new Vector2(hDist, hit2.position.y)))
					{
						finalPosChanged = true;
						distToGround = hDist;
						
						
						finalPos.y = hit2.position.y + 1.5f;
					}
				}
			}
			

			
			if(!finalPosChanged)
			{
				// Eases at 5 units per second, so going from 8 down to 4 takes 0.8 s, and never
				// drops below 0.01.
				curDist = Mathf.MoveTowards(curDist, distToGround, 5 * _deltaTime);
				if(curDist <= 0.01f)
				{
					curDist = 0.01f;
				}

				finalPos.z += curDist * cosY;
				finalPos.x += curDist * sinY;
				finalPos.y += heightY;
			}
			else
			{
				curDist = Mathf.MoveTowards(curDist, distToGround, 5 * _deltaTime);
				if(curDist <= 0.01f)
				{
					curDist = 0.01f;
				}

				finalPos.z += curDist * cosY;
				finalPos.x += curDist * sinY;

				Ray r = new Ray(_target.transform.position, finalPos - _target.transform.position);
				
				float maxDist = Mathf.Sqrt((distanceZ * distanceZ) + (heightY * heightY));

				if(Vector3.Distance(finalPos, _target.transform.position) < maxDist)
				{
					finalPos = r.GetPoint(maxDist);
				}
			}
			
			
			targ_Pos = finalPos;
			
			LerpCamPos();
		}
	}
	
	/// <summary>
	/// Wraps both angles into [0, 360) and returns their plain difference, not the shorter arc, so
	/// 350 and 10 give 340.
	/// </summary>
	private float AngleDistance(float a, float b)
	{
		a = Mathf.Repeat(a, 360);
		b = Mathf.Repeat(b, 360);
	 
		return Mathf.Abs(b - a);
	}
}
