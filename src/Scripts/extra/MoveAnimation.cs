/*
 * Moves a transform by velocities that an Animator exposes as parameters, instead of using root
 * motion, and can copy scale as well. When onScreen is set, Update keeps the object inside a
 * viewport rectangle and fires onOut whenever it had to be pulled back.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MoveAnimation : MonoBehaviour {
	private Animator     animator;

	public Vector2 borderLT = new Vector2(0, 0);
	public Vector2 borderBR = new Vector2(1, 1);

	public bool onScreen;
	public Signal onOut;

	public float    speed = 1;
	public bool     animScale;

	private Transform movedTransform;                    

	void Start() {
        try {
		    animator = GetComponent<Animator>();
		    if (movedTransform == null) {
			    movedTransform = transform;
		    }
        }
        catch {
            Logging.LogWarning("[MoveAnimation] Start dropped");
        }
	}

	/// <summary>
	/// SpeedX and SpeedY act as units per second, scaled by speed. The scale parameters are
	/// truncated to whole numbers and written only when they differ.
	/// </summary>
	void OnAnimatorMove() {
		if (animator) {
			Vector3 pos = movedTransform.position;
			pos.x += animator.GetFloat("SpeedX") * Time.deltaTime * speed;
			pos.y += animator.GetFloat("SpeedY") * Time.deltaTime * speed;
			movedTransform.position = pos;

			if (animScale) {
				int x = (int)animator.GetFloat("ScaleX");
				int y = (int)animator.GetFloat("ScaleY");
				if (movedTransform.localScale.x != x || movedTransform.localScale.y != y) {
					movedTransform.localScale = new Vector3(x, y, movedTransform.localScale.z);
				}
			}
		}
	}
	
	public float Speed {
		get {
			return speed;
		}
		// Also sets the animator's playback speed, so Start must already have cached the animator.
		set {
			speed = value;
			animator.speed = speed;
		}
	}

	void Update() {
		if (!onScreen)
			return;

		// Viewport points need a depth from the camera. With the default borders (0,0) and (1,1),
		// the rectangle covers the whole visible screen at the object's depth.
		float distance = (movedTransform.position - Camera.main.transform.position).z;
		
		Vector3 leftBottomBorder = Camera.main.ViewportToWorldPoint
			(new Vector3(borderLT.x, borderLT.y, distance));
		Vector3 rightTopBorder   = Camera.main.ViewportToWorldPoint
			(new Vector3(borderBR.x, borderBR.y, distance));
		
		float borderX = Mathf.Clamp(movedTransform.position.x, leftBottomBorder.x, rightTopBorder.x);
		float borderY = Mathf.Clamp(movedTransform.position.y, leftBottomBorder.y, rightTopBorder.y);
		
		if (borderX != movedTransform.position.x || borderY != movedTransform.position.y) {
			onOut.Invoke();
		}
		
		movedTransform.position = new Vector3(borderX, borderY, movedTransform.position.z);
	}
}
