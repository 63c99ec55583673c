using UnityEngine;
using InControl;


public class GUIScreen_Game : GUIScreen
{
	public Transform multiplayerCommentatorPosition;
		
	public Vector2 eventCameraCentreOffset;

	public Vector2 multiplayerChallengeCameraCentreOffset;

	public Vector2 multiplayerScoresOnlyCameraCentreOffset;

	public GoEaseType cameraEaseType = GoEaseType.Linear;
	public float cameraEaseDuration = 0.5f;
	public float positionYFilter = 4f;
	public float offsetFilter = 4f;
	public float centreFilter = 4f;
	public float zoomFilter = 4f;
	public float playerChangeOffsetFilter = 4f;
	public FloatRange aspectRatioRange = new FloatRange (4f / 3f, 16f / 9f);
	public FloatRange zoomRatioRange = new FloatRange (1f, 0.85f);

	public override Transform CurrentCommentatorPosition { get { return Mission.Instance.IsMultiplayer?multiplayerCommentatorPosition:base.CurrentCommentatorPosition; } }

	[System.Serializable]
	private struct LookAheadCheck
	{
		public Vector2 startPos;
		public Vector2 velocity;
		public float stepDistance;
		public RaycastHit2D[] raycastHits;
		public int raycastHitCount;
	}

	private CameraSettings m_cameraSettings;
	private LookAheadCheck[] m_lookAheadChecks;
	private Vector2 m_heightRayStartPos;
	private RaycastHit2D[] m_heightRaycastHits = new RaycastHit2D[1];
	private int m_heightRaycastHitCount;
	private float m_filteredHeightAboveFloor;
	public float m_filteredThreatDistance;
	private bool m_snapNextCameraUpdate = true;
	private Vector3 m_playerChangeOffset;
	private CameraTarget m_cameraTarget = new CameraTarget();
	private CameraTarget m_filteredCameraTarget = new CameraTarget();
	private CameraTarget m_overrideCameraTarget;
	private CameraTargetSettings m_groundTargetSettings = new CameraTargetSettings();
	private CameraTargetSettings m_airTargetSettings = new CameraTargetSettings();

	public override bool AllowFlipCommentatorHorizontal { get { return true; } }

	public override bool AutoSelectButtons { get { return false; } }

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		m_cameraSettings = Location.Instance.environmentSettings.cameraSettings;

		UpdateHeightAboveFloor();
		UpdateFilteredCameraTarget(deltaTime);

		if (m_overrideCameraTarget != null)
		{
			m_overrideCameraTarget.pos = Player.Instance.LookAtPos;
		}

		CameraTarget targetedCameraTarget = m_overrideCameraTarget!=null?m_overrideCameraTarget:m_filteredCameraTarget;

		if (elapsedTime < cameraEaseDuration)
		{
			currentTarget.Copy(initialTarget);
			currentTarget.EaseTo(targetedCameraTarget, cameraEaseType, elapsedTime, cameraEaseDuration);
		}
		else
		{
			currentTarget.Copy(targetedCameraTarget);
		}
		return true;
	}

	public void SnapNextCameraUpdate()
	{
		m_snapNextCameraUpdate = true;
	}

	public void SetOverrideCameraTarget(CameraTarget overrideCameraTarget)
	{
		m_overrideCameraTarget = overrideCameraTarget;
	}

	public void AddPlayerChangeOffset(Vector3 offset)
	{
		m_playerChangeOffset -= offset;
	}

	private void UpdateFilteredCameraTarget(float deltaTime)
	{
		if (Player.Instance)
		{
			Vector3 lookAtPos = Player.Instance.LookAtPos;

			if (m_snapNextCameraUpdate)
			{
				m_playerChangeOffset = Vector3.zero;
				m_cameraTarget.pos = lookAtPos;
			}
			else
			{
				m_playerChangeOffset = Vector3.Lerp(m_playerChangeOffset, Vector3.zero, playerChangeOffsetFilter * deltaTime);

				lookAtPos += m_playerChangeOffset;

				m_cameraTarget.pos.x = lookAtPos.x;
				m_cameraTarget.pos.y = Mathf.Lerp(m_cameraTarget.pos.y, lookAtPos.y, positionYFilter * Time.deltaTime);
			}

			float threatDistance = m_cameraSettings.threatFarDistance;

			if (Threat.Instance)
			{
				threatDistance = Mathf.Max(0f, Player.Instance.transform.position.x - Threat.Instance.transform.position.x);
			}

			if (m_snapNextCameraUpdate)
			{
				m_filteredThreatDistance = threatDistance;
			}
			else
			{
				m_filteredThreatDistance = Mathf.Lerp(m_filteredThreatDistance, threatDistance, m_cameraSettings.threatDistanceFilter * deltaTime);
			}

			float threatNormalisedValue = Mathf.Clamp01((m_filteredThreatDistance - m_cameraSettings.threatCloseDistance) / (m_cameraSettings.threatFarDistance - m_cameraSettings.threatCloseDistance));

			m_groundTargetSettings.Copy(m_cameraSettings.groundThreatClose);
			m_groundTargetSettings.LerpTo(m_cameraSettings.groundThreatFar, threatNormalisedValue);

			m_airTargetSettings.Copy(m_cameraSettings.airThreatClose);
			m_airTargetSettings.LerpTo(m_cameraSettings.airThreatFar, threatNormalisedValue);

			float currentDistance = Mission.Instance.CurrentDistance;

			if (currentDistance < m_cameraSettings.introDistanceTransition.max)
			{
				float introNormalisedValue = 1f - m_cameraSettings.introDistanceTransition.GetNormalisedValue(currentDistance);

				m_groundTargetSettings.LerpTo(m_cameraSettings.groundIntro, introNormalisedValue);
				m_airTargetSettings.LerpTo(m_cameraSettings.airIntro, introNormalisedValue);
			}

			float heightAboveFloorNormalisedValue = Mathf.Clamp01((m_filteredHeightAboveFloor - m_cameraSettings.terrainHeightMin) / (m_cameraSettings.terrainHeightMax - m_cameraSettings.terrainHeightMin));

			m_groundTargetSettings.LerpTo(m_airTargetSettings, heightAboveFloorNormalisedValue);

			if (GUIPiece.Get<GUIPiece_GameEvent>().IsShowing)
			{
				m_groundTargetSettings.centre += eventCameraCentreOffset;
			}
			else if (GUIPiece.Get<GUIPiece_GameNetChallenge>().IsShowing)
			{
				m_groundTargetSettings.centre += multiplayerChallengeCameraCentreOffset;
			}
			else if (GUIPiece.Get<GUIPiece_GameNetPoints>().IsShowing)
			{
				m_groundTargetSettings.centre += multiplayerScoresOnlyCameraCentreOffset;
			}

			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		}
		else if(Mission.Instance.CurrentStartingMountNPC)
		{
			m_cameraTarget.pos = Mission.Instance.CurrentStartingMountNPC.transform.position;

			PhysicsManager.Instance.GetGroundHeight(m_cameraTarget.pos.x, ref m_cameraTarget.pos.y);
			m_cameraTarget.pos.y += Location.Instance.spawnSettings.playerSpawnHeightOffset;

			m_groundTargetSettings.Copy(m_cameraSettings.groundThreatClose);

			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		}
		else if (Threat.Instance)
		{
			m_cameraTarget.pos = Threat.Instance.transform.position;

			PhysicsManager.Instance.GetGroundHeight(m_cameraTarget.pos.x, ref m_cameraTarget.pos.y);

			m_cameraTarget.ApplySettings(m_cameraSettings.threat);
		}
		else
		{
			m_cameraTarget.pos = Mission.Instance.StartPos;

			m_groundTargetSettings.Copy(m_cameraSettings.loading);

			m_cameraTarget.ApplySettings(m_groundTargetSettings);
		}

		m_cameraTarget.offset.z *= zoomRatioRange.GetValue(aspectRatioRange.GetNormalisedValue(MainCamera.Instance.GetComponent<Camera>().aspect));
		m_cameraTarget.pos.z = 0f;

		if (m_snapNextCameraUpdate)
		{
			m_filteredCameraTarget.Copy(m_cameraTarget);
			m_snapNextCameraUpdate = false;
		}
		else
		{
			m_filteredCameraTarget.pos = m_cameraTarget.pos;
			m_filteredCameraTarget.offset = Vector3.Lerp(m_filteredCameraTarget.offset, m_cameraTarget.offset, offsetFilter * deltaTime);
			m_filteredCameraTarget.centre = Vector2.Lerp(m_filteredCameraTarget.centre, m_cameraTarget.centre, centreFilter * deltaTime);
			m_filteredCameraTarget.zoom = Mathf.Lerp(m_filteredCameraTarget.zoom, m_cameraTarget.zoom, zoomFilter * deltaTime);
		}
	}
	public void UpdatePlayerInput()
	{
		if(Player.Instance)
		{
			UpdateJumpInput();

			UpdateTrickInput();

			UpdateExtraInput();
		}
	}
	void ShowTutorialMessage(float jumpInput){
		//상황 1. 튜토리얼 표시할 수 있는 상황.
		if (Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_Rotating && Yodo1TutorialManager.Instance.ifShowYodo1Tutorial ()) {
			//손가락이 완전히 around된 경우 
			if (jumpInput == 1) {
				Yodo1TutorialManager.Instance.RelaseAndHideTutorialMessage ();
			}else{	//손가락이 아직 완전히 around되지 못한 경우 
				if(Yodo1TutorialManager.Total_Rotate < 180){	//around양이 180도 이하인  경우 
					if(Player.Instance.Actor.HeightAboveGround>5){	//actor가 땅으로부터 5m이상 높은 경우
						Yodo1TutorialManager.Instance.ShowTutorialMessage(string.Empty, 100, true);
						}else{//actor가 땅으로부터 5m이하 낮은 경우
							Yodo1TutorialManager.Instance.NextStep();
						}
				}else{//around양이 180도를 넘은 경우
					Yodo1TutorialManager.Instance.NextStep();
				}
			}
		}
	}
	void UpdateJumpInput()
	{ 
		float jumpInput = GUIScreenManager.FallThroughPressCount>0?1f:0f;


		ShowTutorialMessage (jumpInput);
		//상황 2 : 이미 around를 끝낸 경우, 
		//해당 물리적 논리는 플레이어가 계속 누르는 동작을 유지하고 있는 문제가 발생
		if(Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_RotateDone && GUIPiece.Get<GUIPiece_Yodo1TutorialHand>().IsShown){
			Yodo1TutorialManager.Instance.RelaseAndHideTutorialMessage();
		}

		if(Input.GetKey("joystick button 0"))
		{
			jumpInput = 1f;
		}

		if(Input.GetButton("Jump"))
		{
			jumpInput = 1f;
		}

		Player.Instance.LiftInput = jumpInput;
	}

	void UpdateTrickInput()
	{
		if(Input.GetButtonDown("Trick Left"))
		{
			Player.Instance.StartTrick(Player.TrickDirection.Left);
		}
		else if(Input.GetButtonDown("Trick Right"))
		{
			Player.Instance.StartTrick(Player.TrickDirection.Right);
		}
		else if(Input.GetButtonDown("Trick Up"))
		{
			Player.Instance.StartTrick(Player.TrickDirection.Up);
		}
		else if(Input.GetButtonDown("Trick Down"))
		{
			Player.Instance.StartTrick(Player.TrickDirection.Down);
		}
	}

	void UpdateExtraInput()
	{
		if(UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			if(InputManager.ActiveDevice.Action3.WasPressed)
			{
				if(Mission.Instance.AllowPhotos)
				{
					TrickShotManager.Instance.TakePauseTrickShot();
				}
				else if(GUIPiece.Get<GUIPiece_GamePowerup>().IsShowing)
				{
					GUIPiece.Get<GUIPiece_GamePowerup>().UsePowerup();
				}
			}
		}
	}

	private void UpdateHeightAboveFloor()
	{
		Vector3 nextStartPos = Player.Instance?Player.Instance.LookAtPos:MainCamera.Instance.transform.position;
		nextStartPos.z = 0f;

		if(m_lookAheadChecks == null)
		{
			m_lookAheadChecks = new LookAheadCheck[m_cameraSettings.lookAheadSamples];

			for(int iter = 0; iter < m_lookAheadChecks.Length; iter++)
			{
				m_lookAheadChecks[iter].raycastHits = new RaycastHit2D[1];
			}
		}

		Vector2 lookAheadStartPos = nextStartPos;

		if(Player.Instance)
		{
			Vector2 lookAheadVelocity = Player.Instance.Actor.Velocity;
			float stepTime = m_cameraSettings.lookAheadTime / m_cameraSettings.lookAheadSamples;

			for(int iter = 0; iter < m_cameraSettings.lookAheadSamples; iter++)
			{
				lookAheadVelocity += Physics2D.gravity * stepTime;

				m_lookAheadChecks[iter].startPos = lookAheadStartPos;
				m_lookAheadChecks[iter].velocity = lookAheadVelocity;
				m_lookAheadChecks[iter].stepDistance = lookAheadVelocity.magnitude * stepTime;
				m_lookAheadChecks[iter].raycastHitCount = Physics2D.RaycastNonAlloc(lookAheadStartPos, lookAheadVelocity.normalized, m_lookAheadChecks[iter].raycastHits, m_lookAheadChecks[iter].stepDistance, m_cameraSettings.terrainHeightLayerMask);

				if(m_lookAheadChecks[iter].raycastHitCount == 0)
				{
					lookAheadStartPos += stepTime * lookAheadVelocity;
				}
				else
				{					
					RaycastHit2D lookAheadCheckHit = m_lookAheadChecks[iter].raycastHits[0];

					lookAheadStartPos = lookAheadCheckHit.point + lookAheadCheckHit.normal * m_cameraSettings.lookAheadCollisionRadius;

					Vector2 normalToDirection = GeometryUtils.RotateRight(lookAheadCheckHit.normal);

					if(Vector2.Dot(normalToDirection, Vector2.right) < 0f)
					{
						normalToDirection = -normalToDirection;
					}

					lookAheadVelocity = normalToDirection * lookAheadVelocity.magnitude;
				}
			}
		}

		m_heightRayStartPos = lookAheadStartPos;

		float heightAboveFloor = 0f;

		m_heightRaycastHitCount = Physics2D.RaycastNonAlloc(lookAheadStartPos, -Vector2.up, m_heightRaycastHits, Mathf.Infinity, m_cameraSettings.terrainHeightLayerMask);

		if(m_heightRaycastHitCount > 0)
		{
			heightAboveFloor = Mathf.Max(0f, Mathf.Lerp(nextStartPos.y, m_heightRayStartPos.y, m_cameraSettings.lookAheadHeightStartRatio) - m_heightRaycastHits[0].point.y);
		}

		m_filteredHeightAboveFloor = Mathf.Lerp(m_filteredHeightAboveFloor, heightAboveFloor, m_cameraSettings.heightAboveFloorFilter * Time.deltaTime);
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_snapNextCameraUpdate = true;
		SoundManager.Instance.PlayMusic(music, false);
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();
	}

	public override bool OnBack()
	{
		Mission.Instance.Pause();

		return true;
	}

	public override void OnGesture(GUIGestureType gesture)
	{
		if(Player.Instance)
		{
			switch(gesture)
			{
				case GUIGestureType.SwipeLeft:
					Player.Instance.StartTrick(Player.TrickDirection.Left);
					break;
				case GUIGestureType.SwipeRight:
					Player.Instance.StartTrick(Player.TrickDirection.Right);
					break;
				case GUIGestureType.SwipeUp:
					Player.Instance.StartTrick(Player.TrickDirection.Up);
					break;
				case GUIGestureType.SwipeDown:
					Player.Instance.StartTrick(Player.TrickDirection.Down);
					break;
				default:
					break;
			}
		}
	}

	public override void OnUpdate()
	{
		if(Player.Instance)
		{
			UpdateJumpInput();
			
			UpdateTrickInput();
		}
	}

	#if UNITY_ANDROID
	private void OnApplicationPause(bool pause)
	{
		if(pause && Mission.Instance)
		{
			Mission.Instance.Pause();
		}
	}
	#endif

	public override void OnLocationOriginChanged(Vector3 offset)
	{
		base.OnLocationOriginChanged(offset);
		m_cameraTarget.pos += offset;
		m_filteredCameraTarget.pos += offset;
	}

	void OnDrawGizmosSelected()
	{
		Player player = Player.Instance;

		if(!PhysicsManager.Instance || !player)
		{
			return;
		}

		for(int iter = 0; iter < m_cameraSettings.lookAheadSamples; iter++)
		{
			if(m_lookAheadChecks[iter].raycastHitCount > 0)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawLine(m_lookAheadChecks[iter].startPos, m_lookAheadChecks[iter].raycastHits[0].point);
			}
			else
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawLine(m_lookAheadChecks[iter].startPos, m_lookAheadChecks[iter].startPos + m_lookAheadChecks[iter].velocity.normalized * m_lookAheadChecks[iter].stepDistance);
			}
		}

		if(m_heightRaycastHitCount > 0)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(m_heightRayStartPos, m_heightRaycastHits[0].point);
		}
		else
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(m_heightRayStartPos, m_heightRayStartPos + new Vector2(0f, -1000f));
		}
	}
}
