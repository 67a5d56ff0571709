/*
 * Turns mouse movement into camera or body rotation each frame, only while the HUD is the active
 * menu. Mouse deltas are added into running yaw and pitch totals, optionally clamped, and then
 * written as Euler angles on the axes chosen by axes. Sensitivity and Y inversion come from the
 * Settings component found in Start, or from fallback values when it is absent.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public bool clampX;
	public bool clampY;
	public bool isChild;
	public bool lerp;

	private Settings settings;
	/// <summary>
	/// Running totals in degrees that start at zero and are not read from the transform, so the
	/// first frame overwrites the driven axes with them.
	/// </summary>
	private float rotX;
	private float rotY;

	[ShowIf("clampX")] public float minimumX = -360f;
	[ShowIf("clampX")] public float maximumX = 360f;
	[ShowIf("clampY")] public float minimumY = -60f;
	[ShowIf("clampY")] public float maximumY = 60f;
	public float lerpSpeed = 3f;
	public float fallbackSensitivity = 1f;

	public float Sensitivity
	{
		get
		{
			if (settings != null)
				return settings.controls.MouseSensitivity;
			return fallbackSensitivity;
		}
	}

	public bool InvertMouseY
	{
		get
		{
			if (settings != null)
				return settings.controls.InvertMouseY;
			return false;
		}
	}

	void Start()
	{
		settings = ComponentManager<Settings>.Value;
	}

	void Update()
	{
		// Returning early freezes the totals, so mouse movement in other menus is never applied
		// later.
		if (CanvasHelper.ActiveMenu != PanelType.HUD)
			return;

		if (axes == RotationAxes.MouseX)
		{
			rotX += Input.GetAxis("Mouse X") * Sensitivity;

			//Clamp the X rotation
			if (clampX == true)
				rotX = Mathf.Clamp(rotX, minimumX, maximumX);

			if (isChild == true)
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, rotX, transform.localEulerAngles.z);
			else
				transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotX, transform.eulerAngles.z);
		}
		else if (axes == RotationAxes.MouseY)
		{
			// With inversion off the delta is negated, so a positive Mouse Y lowers the pitch
			// angle.
			rotY += Input.GetAxis("Mouse Y") * Sensitivity * (InvertMouseY ? 1 : -1);

			//Clamp the Y rotation
			if (clampY == true)
				rotY = Mathf.Clamp(rotY, minimumY, maximumY);

			if (isChild == true)
				transform.localEulerAngles = new Vector3(rotY, transform.localEulerAngles.y, transform.localEulerAngles.z);
			else
				transform.eulerAngles = new Vector3(rotY, transform.eulerAngles.y, transform.eulerAngles.z);
		}
		else if (axes == RotationAxes.MouseXAndY)
		{
			rotY += Input.GetAxis("Mouse Y") * Sensitivity * (InvertMouseY ? 1 : -1);

			//Clamp the Y rotation
			if (clampY == true)
				rotY = Mathf.Clamp(rotY, minimumY, maximumY);

			rotX += Input.GetAxis("Mouse X") * Sensitivity;

			//Clamp the X rotation
			if (clampX == true)
				rotX = Mathf.Clamp(rotX, minimumX, maximumX);

			if (isChild == true)
				transform.localEulerAngles = new Vector3(rotY, rotX, transform.localEulerAngles.z);
			else
				transform.eulerAngles = new Vector3(rotY, rotX, transform.eulerAngles.z);
		}
	}

	/// <summary>
	/// Wraps once by 360 before clamping, e.g. -400 with limits -60 and 60 becomes -40 and stays
	/// -40.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
				angle += 360F;
		if (angle > 360F)
				angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
}
