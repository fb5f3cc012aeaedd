/*
 * Drives a character that walks along numbered Lines, each split into sub-lines. Each fixed step
 * it can read player input, then moves forward while no Entity on the same layer and sub-line
 * blocks the way. When blocked, it tries a random free adjacent sub-line and flags once when the
 * line's end point is passed. moveUp/moveDown start a vertical shift to a neighbouring Line, and
 * the movement code reparents the entity to that Line once the midpoint is crossed. Animation
 * playback speed is scaled from the base rate captured in Awake, and SetState/RemoveState swap
 * material, overlay prefab and a replacement child sprite.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DigitalRuby.LightningBolt;
using Spine.Unity;

public class EntityController : MonoBehaviour {
	/// <summary>
	/// When true, FixedUpdate overwrites moveX/moveY from the Horizontal and Vertical axes, and
	/// Fire1 calls attack.
	/// </summary>
	public bool receiveInput;

	[Range(-1,1)]
	[SerializeField] public float moveX;
	[Range (-1,1)]
	[SerializeField] public float moveY;
	/// <summary>
	/// x replaces speed as the forward rate while entity.IsJumping; y sets each half of the jump
	/// tween to last 1/y seconds.
	/// </summary>
	[SerializeField] private Vector2 jumpSpeed;
	/// <summary>
	/// Local Y that onAnimationJump tweens the transform up to.
	/// </summary>
	[SerializeField] private float jumpHeight;
	public bool hasReceiveDamageAnimation;
	/// <summary>
	/// Number of Wearout animator steps; receiveDamage maps the fraction of lost HP onto
	/// 0..wearOutPhases.
	/// </summary>
	public int wearOutPhases;
	[SerializeField] [FMODUnity.EventRef]
	string dyingEvent;
	[SerializeField]
	GameObject attackHitPrefab;

	/// <summary>
	/// Set by moveRight/moveLeft; while it is zero FixedUpdate moves nothing and skips the
	/// end-point check.
	/// </summary>
	protected float speed;
	/// <summary>
	/// Position at the start of the latest FixedUpdate, used by RealSpeedPerSecond.
	/// </summary>
	private Vector3 lastFramePosition;
	protected Animator animator;
	protected float verticalMoveRemaining;

	[SerializeField] protected Entity entity;
	[SerializeField] protected Spriter2UnityDX.EntityRenderer entityRenderer;
	[SerializeField] protected SpriteRenderer spriteRenderer;
	/// <summary>
	/// Latched so OnEndPointReached is posted and entityEnd is called only once.
	/// </summary>
	private bool endPointReached;
	private Collider2D coll;
	private Rigidbody2D rb2d;

	/// <summary>
	/// True while a vertical shift toward targetY runs; FixedUpdate clears it when targetY is
	/// reached or passed.
	/// </summary>
	private bool movingSides;
	private float targetY;
	/// <summary>
	/// Y at which a line change switches entity.CurrentLine to nextLine; set to the midpoint
	/// between both lines' spawn points.
	/// </summary>
	private float changeLineY;

	public const int maxLine = 5;
	/// <summary>
	/// Vertical spacing between sub-lines before scaling by ratioProportionToRefRatio.
	/// </summary>
	public const float sideMoveAmount = .3f;
	/// <summary>
	/// Direction of the running shift; ApplyForwardMovement restores moveY from it if moveY was
	/// zeroed mid-shift.
	/// </summary>
	private float prevY;
	private Line nextLine;
	/// <summary>
	/// Factor from CameraUtil, read in Start, that multiplies every vertical offset.
	/// </summary>
	private float ratioProportionToRefRatio;

	[SerializeField] private Transform stateSpot;
	private GameObject stateInstance;
	private GameObject stateReplaceInstance;

	/// <summary>
	/// Base playback rate, from FixAnimSpeed.DesiredFPS or animator.speed; attack, stopAttack and
	/// state changes set multiples of it.
	/// </summary>
	private float normalFPS;
	private Material normalMaterial;

	/// <summary>
	/// Non-null while a knockback runs, so overlapping hits don't start a second tween.
	/// </summary>
	private Tween knockBackTween;

	public const float normalForwardMoveX = 1.2f;

	public bool dissapearOnDying=true;

	public Vector2 JumpSpeed {
		get { return jumpSpeed; }
		set{ jumpSpeed=value; }
	}

	public string DyingEvent {
		get { return dyingEvent; }
	}

	public GameObject AttackHitPrefab {
		get { return attackHitPrefab; }
	}

	/// <summary>
	/// Displacement since lastFramePosition over one fixed step, e.g. 0.024 units in 0.02 s gives
	/// 1.2 units/s.
	/// </summary>
	public Vector3 RealSpeedPerSecond {
		get { return (transform.position - lastFramePosition) / Time.fixedDeltaTime; }
	}

	public bool MovingSides { get { return movingSides; } }

	private float NormalFPS { get { return normalFPS; } set { normalFPS = value; } }

    #region Attack

    public Attack CurrentAttack { get { return entity.AttackConfig; } }

	public bool isConstantAttack { get { return CurrentAttack.ConstantAttack; } }

	#endregion

	public float EntitySpeed { get { return entity.EntitySpeed; } }

	/// <summary>
	/// An animator.speed of 0 is stored as 1, so later multiplications by NormalFPS don't produce a
	/// frozen animation.
	/// </summary>
	protected virtual void Awake () {
		if (entity == null) {
			entity = GetComponent<Entity> ();
		}

		animator = GetComponentInChildren<Animator> ();
		FixAnimSpeed animSpeed = GetComponentInChildren<FixAnimSpeed> ();
		if (animSpeed != null) {
			NormalFPS = animSpeed.DesiredFPS;
		} else {
			NormalFPS = animator != null ? (animator.speed == 0 ? 1 : animator.speed) : 1;
		}
	}

	protected virtual void Start(){
		animator = GetComponentInChildren<Animator>();

		if(animator!=null){
			// Restarts the current state at a random normalized time, so copies of the same entity
			// don't animate in step.
			animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash,0,UnityEngine.Random.value);
		}
		coll=GetComponent<Collider2D>();
		rb2d=GetComponent<Rigidbody2D>();
		ratioProportionToRefRatio=CameraUtil.RatioProportionToRefRatio();
		lastFramePosition=transform.position;

		if(entityRenderer==null){
			entityRenderer=GetComponentInChildren<Spriter2UnityDX.EntityRenderer>();
		}

		// Either the EntityRenderer or the first child SpriteRenderer supplies the material that
		// RemoveState restores.
		if(entityRenderer!=null){
			normalMaterial=entityRenderer.Material;
		}else {
			if(spriteRenderer==null){
				spriteRenderer=GetComponentInChildren<SpriteRenderer>();
			}
			normalMaterial=spriteRenderer.material;
		}
	}

	protected virtual void FixedUpdate(){
		lastFramePosition=transform.position;

		if(receiveInput){
			// Rounding turns analog input into -1, 0 or 1.
			moveX=Mathf.Round(Input.GetAxis("Horizontal"));
			moveY=Mathf.Round(Input.GetAxis("Vertical"));	


			if(Input.GetButtonDown("Fire1")){
				attack();
			}
		}

		// While speed or EntitySpeed is zero the whole movement block is skipped, including the
		// end-point check.
		if(speed>0 && EntitySpeed>0) {
			// calculamos si podemos seguir

			if((entity.IsGoingRight && canWalkRight()) || (!entity.IsGoingRight && canWalkLeft()) ){
				ApplyForwardMovement();
			}else if(!movingSides){
				// Vamos a buscar lugar para movernos... pero si no lo encontramos seguiremos estáticos
				bool preferUp=UnityEngine.Random.value>.5f;
				bool canGoUp=false;
				bool canGoDown=false;

				if(preferUp){
					canGoUp=canMoveSubLineUp();
				}else {
					canGoDown=canMoveSubLineDown();
				}

				// Queremos subir, pero no podemos, y para bajar tampoco...
				// O queremos y podemos

				if(preferUp && canGoUp || (!preferUp && !canGoDown && canMoveSubLineUp())){
					// Goes up when up is preferred and free, or when down is preferred but blocked
					// and up is free. z moves +25 per sub-line up and -25 down.
					movingSides=true;
					targetY=calcExpectedYPosition()+sideMoveAmount*ratioProportionToRefRatio;
					prevY=moveY=1;

					transform.position=new Vector3(transform.position.x,transform.position.y,transform.position.z+25);
					entity.CurrentSubLine++;
				}else if((!preferUp && canGoDown) || (preferUp && canMoveSubLineDown())) {
					movingSides=true;
					targetY=calcExpectedYPosition()-sideMoveAmount*ratioProportionToRefRatio;
					prevY=moveY=-1;

					transform.position=new Vector3(transform.position.x,transform.position.y,transform.position.z-25);
					entity.CurrentSubLine--;
				}
				// end moving random
			}else {
				// Forward is blocked but a shift is running, so it moves only vertically, and
				// switches lines once past changeLineY.
				transform.position+= new Vector3(0,moveY)*speed*Time.fixedDeltaTime*EntitySpeed;
				moveX=0;
				if(nextLine!=null && ((moveY>0 && transform.position.y>changeLineY) || (moveY<0 && transform.position.y<changeLineY))){
					ChangeLine(nextLine);
					nextLine=null;
				}
			}

			if(movingSides){
				// Snaps exactly onto targetY and clears the shift state, so forward movement
				// continues without vertical drift.
				if((moveY>0 && transform.position.y>=targetY) || (moveY<0 && transform.position.y<=targetY)){
					transform.position=new Vector3(transform.position.x,targetY,transform.position.z);
					targetY=0;
					prevY=moveY=0;
					movingSides=false;

				}
			}

			animator.SetFloat("MoveX",Mathf.Abs(moveX));
			
			// Compares x with the current line's end point on the side it faces.
			if ((entity.IsGoingRight ? transform.position.x >= entity.CurrentLine.EndPointRight.position.x : transform.position.x <= entity.CurrentLine.EndPointLeft.position.x) && !endPointReached)
			{
				endPointReached = true;
				entity.EndReached = true;
				NotificationCenterCS.DefaultCenter.PostNotification (this, "OnEndPointReached");

				// Vamos a morir?
				entity.entityEnd();
			}
		}
	}

	/// <summary>
	/// Moves diagonally during a shift, e.g. moveX 1.2, speed 1, EntitySpeed 1 and a 0.02 s step
	/// give 0.024 units of x per step.
	/// </summary>
	protected virtual void ApplyForwardMovement(){
		if(prevY!=0 && moveY==0){
			moveY=prevY;
		}

		transform.position+= new Vector3(moveX,moveY)*(entity.IsJumping?JumpSpeed.x:speed)*Time.fixedDeltaTime*EntitySpeed;
		float currentY=transform.position.y;

		// The line switch is also checked here, because a line change can happen while the entity
		// is still walking forward.
		if(movingSides && nextLine!=null){
			if((moveY>0 && currentY>changeLineY) || (moveY<0 && currentY<changeLineY)){
				ChangeLine(nextLine);
				nextLine=null;
			}
		}
	}

	/// <summary>
	/// Casts from the collider centre to 0.1 past its left edge. Only another collider on the same
	/// layer, carrying an Entity, lying to the left and on the same sub-line blocks. Without a
	/// collider it returns true.
	/// </summary>
	public bool canWalkLeft()
    {
		Collider2D collider=GetComponent<Collider2D>();

		if(collider!=null){
            RaycastHit2D[] hits=Physics2D.RaycastAll(collider.bounds.center , Vector2.left, collider.bounds.extents.x+.1f,~gameObject.layer);
			foreach(RaycastHit2D hit in hits){
				Collider2D c=hit.collider;
				Entity e=c.GetComponent<Entity>();
				if(c!=collider && gameObject.layer==c.gameObject.layer && e!=null){ 
					if(transform.position.x>c.transform.position.x && entity.CurrentSubLine==e.CurrentSubLine){
                        return false;
                    }
				}
			}
            return true;
		}

		return true;
	}

	/// <summary>
	/// Mirror of canWalkLeft toward the right.
	/// </summary>
	public bool canWalkRight(){
		Collider2D collider=GetComponent<Collider2D>();

		if(collider!=null){
            RaycastHit2D[] hits=Physics2D.RaycastAll(collider.bounds.center , Vector2.right, collider.bounds.extents.x+.1f,~gameObject.layer);
			foreach(RaycastHit2D hit in hits){
				Collider2D c=hit.collider;
				Entity e=c.GetComponent<Entity>();
				if(c!=collider && gameObject.layer==c.gameObject.layer && e!=null){ 
					if(transform.position.x<c.transform.position.x && entity.CurrentSubLine==e.CurrentSubLine){
                        return false;
                    }
				}
			}
            return true;

		}

		return true;
	}

	/// <summary>
	/// False at Entity.maxSubLine, or when an entity returned by getEntitiesOnLine is on the
	/// sub-line above and closer than 2.
	/// </summary>
	public bool canMoveSubLineUp(){
		if(entity.CurrentSubLine>=Entity.maxSubLine){
			return false;
		}
		List<Entity> entitiesOnLine=entity.CurrentLine.getEntitiesOnLine(!entity.IsEnemy,entity.IsEnemy);

		foreach(Entity e in entitiesOnLine){
			if(e.CurrentSubLine==(entity.CurrentSubLine+1) && entity.getDistanceToEntity(e)<2){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// False at Entity.minSubLine, or when a listed entity is on the sub-line below and closer than
	/// 2.
	/// </summary>
	public bool canMoveSubLineDown(){
		if(entity.CurrentSubLine<=Entity.minSubLine){
			
			return false;
		}

		List<Entity> entitiesOnLine=entity.CurrentLine.getEntitiesOnLine(!entity.IsEnemy,entity.IsEnemy);

		foreach(Entity e in entitiesOnLine){
			if( e.CurrentSubLine==(entity.CurrentSubLine-1) && entity.getDistanceToEntity(e)<2){
				return false;
			}
		}

		return true;
	}

	public bool canMoveUp(){
		LevelData level = LevelLoading.Instance.LevelSelected;

		if(entity.CurrentLineNro>1 && level.Lines[entity.CurrentLineNro-2].Cells[entity.CurrentFloorTile.TileNumber-1].FloorType == TileType.GOOD){
			return true;
		}

		return false;
	}

	/// <summary>
	/// The line below is index CurrentLineNro and must exist (index &lt; Count); its cell must be
	/// TileType.GOOD.
	/// </summary>
	public bool canMoveDown(){
		LevelData level = LevelLoading.Instance.LevelSelected;
		int linesCount = level.Lines.Count;
		if(entity.CurrentLineNro<linesCount && level.Lines[entity.CurrentLineNro].Cells[entity.CurrentFloorTile.TileNumber-1].FloorType == TileType.GOOD){
			return true;
		}

		return false;
	}
	public float calcExpectedYPosition(){
		return entity.CurrentLine.SpawnPoint.position.y+(entity.CurrentSubLine-1)*sideMoveAmount*ratioProportionToRefRatio;
	}

	public float calcMidPointBetweenTwoLines(Line lineA,Line lineB){
		return (lineA.SpawnPoint.position.y+lineB.SpawnPoint.position.y)/2;
	}

	public void stopMovement () {
		moveX=0;
		moveY=0;
		speed=0;
	}

	/// <summary>
	/// moveX is -.5 while shifting upward, otherwise normalForwardMoveX. A speed of 0 leaves the
	/// animator parameter untouched.
	/// </summary>
	public void moveRight(float speed){
		if(movingSides && moveY>0){
			moveX = -.5f;
		}else{
			moveX = normalForwardMoveX;
		}

		this.speed=speed;
		if(speed>0){
			animator.SetFloat("MoveX",Mathf.Abs(moveX));
		}
	}

	public void moveLeft(float speed){
		moveX=-1;
		this.speed=speed;
		if(speed>0){
			animator.SetFloat("MoveX",Mathf.Abs(moveX));
		}
	}

	/// <summary>
	/// Targets one cell height above the current sub-line Y. The rate comes from getSideMovingSpeed
	/// using the speed field. The line switch itself happens in the movement code at changeLineY,
	/// and z shifts by 100 per line.
	/// </summary>
	public void moveUp(float speed){
		LevelData level = LevelLoading.Instance.LevelSelected;

		movingSides=true;
		targetY=calcExpectedYPosition()+level.CellSize.y*ratioProportionToRefRatio;

		prevY=moveY=getSideMovingSpeed(true);

		nextLine=Line.getLineByNumber(entity.CurrentLineNro-1);

		changeLineY=calcMidPointBetweenTwoLines(entity.CurrentLine,nextLine);

		transform.position=new Vector3(transform.position.x,transform.position.y,transform.position.z+100);
	}

	/// <summary>
	/// Mirror of moveUp: one cell height down, toward line CurrentLineNro+1, with z reduced by 100.
	/// </summary>
	public void moveDown(float speed){
		LevelData level = LevelLoading.Instance.LevelSelected;

		movingSides=true;
		targetY=calcExpectedYPosition()-level.CellSize.y*ratioProportionToRefRatio;

		prevY=moveY=getSideMovingSpeed(false);

		nextLine=Line.getLineByNumber(entity.CurrentLineNro+1);

		changeLineY=calcMidPointBetweenTwoLines(entity.CurrentLine,nextLine);

		transform.position=new Vector3(transform.position.x,transform.position.y,transform.position.z-100);
	}

	/// <summary>
	/// Upward shifts use half the speed and downward ones the full speed, e.g. speed 2 gives 1 up
	/// and -2 down.
	/// </summary>
	protected virtual float getSideMovingSpeed(bool moveUp = true){
		return (moveUp?.5f:-1)*speed;
	}
	/// <summary>
	/// Reparenting puts the entity in the new Line's hierarchy.
	/// </summary>
	private void ChangeLine(Line newLine){
		entity.CurrentLine=newLine;
		transform.SetParent(entity.CurrentLine.transform);
	}

	/// <summary>
	/// A constant attack holds the Attack bool until stopAttack. Otherwise playback is sped up to
	/// fit HitRate, e.g. NormalFPS 12, HitRate 2, AnimclipAttacksPerSecond 1, EntitySpeed 1 gives
	/// 24; Max(1, …) keeps it from going slower than NormalFPS*EntitySpeed.
	/// </summary>
	public virtual void attack () {

		if (entity.Speed > 0) {
			animator.SetFloat ("MoveX", 0);

		}

        if (isConstantAttack) {
			animator.SetBool ("Attack", true);
		} else {FixAnimSpeed animSpeed = GetComponentInChildren<FixAnimSpeed> ();
			if (animSpeed != null) {
				animSpeed.DesiredFPS = NormalFPS*Mathf.Max(1,entity.AttackConfig.HitRate/entity.AttackConfig.AnimclipAttacksPerSecond)*EntitySpeed;
			} else {
				animator.speed = NormalFPS*Mathf.Max(1,entity.AttackConfig.HitRate/entity.AttackConfig.AnimclipAttacksPerSecond)*EntitySpeed;
			}
			animator.SetTrigger ("Attack");
		}
	}
	/// <summary>
	/// Restores NormalFPS*EntitySpeed, dropping the hit-rate factor. The null check matters because
	/// onSmashed destroys the animator.
	/// </summary>
	public virtual void stopAttack () {
        if (animator != null)
        {
            animator.SetBool("Attack",false);
			FixAnimSpeed animSpeed = GetComponentInChildren<FixAnimSpeed> ();
			if (animSpeed != null) {
				animSpeed.DesiredFPS = NormalFPS*EntitySpeed;
			} else {
				animator.speed = NormalFPS*EntitySpeed;
			}
        }
	}

	public void jump(){
		moveX=0;
		animator.SetTrigger("Jump");
	}

	public void receiveDamage(){
		if(hasReceiveDamageAnimation){
			animator.SetTrigger("ReceiveDamage");
		}

		if(wearOutPhases>0){
			// E.g. HP 25 of 100 with 4 phases: (1-0.25)*4 = 3.
			animator.SetInteger("Wearout",Mathf.RoundToInt((1.0f-(float)entity.HP/(float)entity.MaxHP)*wearOutPhases));
		}

		// KNOCK BACK EFFECT
		DoKnockback();
    }

	/// <summary>
	/// Tweens the renderer's local x to 0.1 on the side opposite to where it faces over 0.05 s,
	/// yoyos back once, then clears knockBackTween.
	/// </summary>
	private void DoKnockback() {
		if(knockBackTween==null){
			knockBackTween=(entityRenderer != null? entityRenderer.transform : spriteRenderer.transform)
				.DOLocalMoveX((entity.IsGoingRight?-1:1)*.1f,.05f)
				.SetLoops(2,LoopType.Yoyo)
				.OnComplete(()=>knockBackTween=null)
				.SetEase(Ease.OutQuint);
		}
	}
	public virtual void die () {
		// Resetting speed to 1 keeps attack or state slow-downs off the death clip. The FMOD
		// one-shot plays at the camera, and only when an AudioSource is attached.
		animator.speed=1;
		animator.SetTrigger ("Dead");
		if(DyingEvent!=string.Empty){
			AudioSource audio;

			if( audio=GetComponent<AudioSource>()) {
				FMODUnity.RuntimeManager.PlayOneShot(DyingEvent,Camera.main.transform.position);
			}
		}
		if(dissapearOnDying){
			//Esta Muerto, desaparece
			Invoke("fadeout",2);
		}
	}

	/// <summary>
	/// Fades alpha to 0 over 1 s and calls entityEnd through onAnimationFinishedDyingAnimation when
	/// the fade is due to end.
	/// </summary>
	public void fadeout() {

		Spriter2UnityDX.EntityRenderer entityRenderer=GetComponentInChildren<Spriter2UnityDX.EntityRenderer>();

		if(entityRenderer!=null){
			DOTween.To(()=>entityRenderer.Color,
				pNewValue=>entityRenderer.Color=pNewValue,
				new Color(entityRenderer.Color.r,entityRenderer.Color.g,entityRenderer.Color.b,0),1);
        }else{
			SpriteRenderer[] spriteRenderers=GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer s in spriteRenderers) {
				s.DOFade(0,1);
			}
		}
		Invoke("onAnimationFinishedDyingAnimation",1);

	}

	public virtual void onAnimationMakeDamage () {
		entity.makeDamage();
    }

    public void onAnimationFinishedDyingAnimation () {
		if (entity != null) {
			entity.entityEnd();
		}
	}

	public void onAnimationJump(){
		moveX = normalForwardMoveX;

		float currentLocalY=transform.localPosition.y;
		// Rises to jumpHeight, fires Land at the top, then returns to the starting local Y; e.g.
		// JumpSpeed.y 2 gives 0.5 s each way.
		transform.DOLocalMoveY(jumpHeight,1/JumpSpeed.y)
			.SetEase(Ease.OutQuad)
			.OnComplete (()=>{
			animator.SetTrigger ("Land");
			transform.DOLocalMoveY(currentLocalY,1/JumpSpeed.y)
				.SetEase(Ease.InQuad);
		});
	}

	public void onAnimationLand(){
		// Calls Entity's manageLanding by name through SendMessage.
		entity.SendMessage("manageLanding");
	}

	public virtual void onShieldDestroyed(){

	} 

	/// <summary>
	/// Squashes the sprite, flipped by facing, and destroys the animator so it can't override the
	/// pose. Without a spriteRenderer it plays the normal die instead.
	/// </summary>
	public void onSmashed () {
		if (spriteRenderer == null) {
			die ();
			return;
		}

		spriteRenderer.transform.DOScale(new Vector3((entity.IsGoingRight?1:-1)*1.15f,.85f,1),.1f);

		Destroy(animator);

		animator=null;

		if(DyingEvent!=string.Empty){
			AudioSource audio;

			if( audio=GetComponent<AudioSource>()) {
				FMODUnity.RuntimeManager.PlayOneShot(DyingEvent,Camera.main.transform.position);
			}
		}
		if(dissapearOnDying){
			//Esta Muerto, desaparece
			Invoke("fadeout",2);
		}
	}

	public Vector3 getFootstepPosition(){
		Collider2D coll=GetComponent<Collider2D>();
		// Bottom centre of the collider's bounds.
		return coll.bounds.min+new Vector3(coll.bounds.extents.x,0);
	}

	public Vector3 predictMovement(float duration){
		// Linear extrapolation of the latest step's velocity; z is dropped.
		return new Vector3(RealSpeedPerSecond.x*duration,RealSpeedPerSecond.y*duration);
	}

	/// <summary>
	/// Resets playback to NormalFPS*EntitySpeed and applies a copy of the state material. It
	/// parents the overlay at stateSpot with zeroed local transform, and shows the named child
	/// sprite (x scale sign set by facing) in place of the main renderer.
	/// </summary>
	public void SetState(StateData state){
		FixAnimSpeed animSpeed = GetComponentInChildren<FixAnimSpeed> ();
		if (animSpeed != null) {
			animSpeed.DesiredFPS = NormalFPS*EntitySpeed;
		} else {
			animator.speed = NormalFPS*EntitySpeed;
		}


		if(state.StateMaterial!=null){
			if(entityRenderer!=null){
				entityRenderer.Material=Instantiate(state.StateMaterial);
			}else{
				spriteRenderer.material=Instantiate(state.StateMaterial);
			}
		}

		if(state.StatePrefab!=null && stateSpot!=null){
			stateInstance=GameObject.Instantiate(state.StatePrefab);
			stateInstance.transform.SetParent(stateSpot,false);
			stateInstance.transform.localPosition=Vector3.zero;
			stateInstance.transform.localRotation=Quaternion.identity;
        }

		if(state.ReplacePrefabName!=string.Empty){
			Transform replacePrefabInstance=transform.Find(state.ReplacePrefabName);
			if(replacePrefabInstance!=null){
				replacePrefabInstance.GetComponent<SpriteRenderer>().enabled=true;
				
				replacePrefabInstance.localScale=new Vector3((entity.IsGoingRight?1:-1)*Mathf.Abs(replacePrefabInstance.localScale.x),
					replacePrefabInstance.localScale.y,
					replacePrefabInstance.localScale.z
					);
				
				if(entityRenderer!=null){
					entityRenderer.enabled=false;
				}else{
					spriteRenderer.enabled=false;
				}
			}
		}
	}

	/// <summary>
	/// Undoes SetState: playback returns to NormalFPS without the EntitySpeed factor,
	/// normalMaterial is restored, the overlay is destroyed and the main renderer is shown again.
	/// </summary>
	public void RemoveState(StateData state){
		
		FixAnimSpeed animSpeed = GetComponentInChildren<FixAnimSpeed> ();
		if (animSpeed != null) {
			animSpeed.DesiredFPS = NormalFPS;
		} else {
			animator.speed = NormalFPS;
		}
		
		if(state.StateMaterial!=null){
			if(entityRenderer!=null){
				entityRenderer.Material=normalMaterial;
			}else{
				spriteRenderer.material=normalMaterial;
			}
		}
		
		// Only the most recent stateInstance is tracked, so this destroys only that one.
		if(state.StatePrefab!=null && stateInstance!=null){
			Destroy(stateInstance);
		}
		
		
		if(state.ReplacePrefabName!=string.Empty){
			Transform replacePrefabInstance=transform.Find(state.ReplacePrefabName);
			if(replacePrefabInstance!=null){
				replacePrefabInstance.GetComponent<SpriteRenderer>().enabled=false;
				
				if(entityRenderer!=null){
					entityRenderer.enabled=true;
				}else{
					spriteRenderer.enabled=true;
				}
			}
		}
	}
}
