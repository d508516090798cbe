/*
 * Drives a side-view character through a CharacterController. Each frame it reads keyboard or
 * mobile-button input, moves along X, handles crouch, single and double jumps, gravity and a
 * landing lock, then feeds the Animator and pins Z. Horizontal motion and vertical velocity go
 * through two separate controller.Move calls. Combat mode, read from Sword_Drawn, only changes the
 * jump forces. The public mobile methods do nothing unless MobileControlManager reports mobile
 * controls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
public class PlayerController2_5D : MonoBehaviour
{
    [Header("Movement")]
    public float walkSpeed = 3f;
    public float crouchSpeed = 1.5f;
    public float jumpForce = 8f;
    public float SwordjumpForce = 6f;

    [Header("Double Jump")]
    public int maxJumps = 2;
    public float doubleJumpForce = 7f;
    public float combatDoubleJumpForce = 5f;

    [Header("Physics")]
    public float gravity = -20f;
    public float groundDistance = 0.3f;

    [Header("Landing")]
    public float landingDelay = 2f;

    [Header("Platform")]
    private bool isMobile = false;
    public MobileControlManager MobileControlManager;

    [Header("Ground Check")]
    public Transform groundCheck;
    public LayerMask groundMask;

    [Header("Crouch (PC)")]
    public KeyCode crouchKey = KeyCode.LeftControl;

    [Header("Model Centering")]
    public Transform model;
    public Vector3 modelCenterOffset = Vector3.zero;

    [Header("Character Controller Size")]
    public float standHeight = 0.98f;
    public float standCenterY = 0.51f;
    public float standStepOffset = 0.5f;

    public float crouchHeight = 0.72f;
    public float crouchCenterY = 0.38f;
    public float crouchStepOffset = 0.1f;

    [Header("2.5D Lock")]
    public bool lockZAxis = true;
    public float fixedZ;

    [Header("Crouch Button UI")]
    public Image crouchButtonImage;
    public Sprite crouchSprite;
    public Sprite standSprite;

    public Sword_Drawn sword_Drawn;

    [Header("Sound Effects")]
    public AudioSource audioSource;
    public AudioClip walkClip;

    CharacterController controller;
    public Animator animator;

    /// <summary>
    /// Only the Y component is ever written; it carries the jump impulse and accumulated gravity
    /// between frames.
    /// </summary>
    Vector3 velocity;
    bool isGrounded;
    bool wasGrounded;
    bool landingLocked;
    bool hasJumped;
    bool isCrouching;
    bool jumpedFromIdle;
    bool isCombat = false;

    int jumpCount = 0;

    // ---------- MOBILE INPUT ----------
    float mobileHorizontal = 0f;
    /// <summary>
    /// Set by MobileJump and cleared every Update after Jump runs, so one press counts for at most
    /// one frame.
    /// </summary>
    bool mobileJumpPressed = false;
    bool leftHeld = false;
    bool rightHeld = false;
    bool isWalkingSoundPlaying = false;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        animator = GetComponentInChildren<Animator>();

        if (model == null && animator != null)
            model = animator.transform;

        UpdateCrouchIcon();
    }

    /// <summary>
    /// Order matters: GroundCheck runs first so crouch, landing and jump all see this frame's
    /// grounded state, and Jump runs before ApplyGravity so a new jump velocity is integrated in
    /// the same frame.
    /// </summary>
    void Update()
    {

        isCombat = sword_Drawn != null && sword_Drawn.isSwordDrawn;
        GroundCheck();
        HandleCrouch();
        HandleLanding();
        Move();
        Jump();
        mobileJumpPressed = false;
        ApplyGravity();
        UpdateAnimator();
        KeepModelCentered();
        ApplyControllerSize(isCrouching);
        LockZ();

        // isMobile is refreshed last, so a change of control mode takes effect next frame;
        // MobileControlManager must be assigned.
        this.isMobile = MobileControlManager.isMobileControls;
    }

    // ================= CONTROLLER SIZE =================
    void ApplyControllerSize(bool crouch)
    {
        if (crouch)
        {
            controller.height = crouchHeight;
            controller.center = new Vector3(0, crouchCenterY, 0);
            controller.stepOffset = crouchStepOffset;
        }
        else
        {
            controller.height = standHeight;
            controller.center = new Vector3(0, standCenterY, 0);
            controller.stepOffset = standStepOffset;
        }
    }

    // ================= MOVEMENT =================
    void Move()
    {
        // During the landing lock, no movement, facing change, MoveSpeed or footstep update
        // happens.
        if (landingLocked) return;

        float horizontal = isMobile ? mobileHorizontal : Input.GetAxisRaw("Horizontal");
        float speed = isCrouching ? crouchSpeed : walkSpeed;

        Vector3 move = new Vector3(horizontal, 0, 0);
        controller.Move(move * speed * Time.deltaTime);

        // Facing is stored in scale Z, +1 for right and -1 for left, and zero input keeps the last
        // facing; PlayerSwordEffects reads this sign for the push direction.
        if (horizontal > 0)
            transform.localScale = new Vector3(1, 1, 1);
        else if (horizontal < 0)
            transform.localScale = new Vector3(1, 1, -1);

        // Full input (±1) gives MoveSpeed 0.5, and no input gives 0.
        animator.SetFloat("MoveSpeed", Mathf.Abs(horizontal) * 0.5f);

        // Walking sound
        if (isGrounded && Mathf.Abs(horizontal) > 0.1f)
        {
            // The looping clip starts once when grounded walking begins and stops when input drops
            // to 0.1 or less or the player leaves the ground.
            if (!isWalkingSoundPlaying && walkClip != null)
            {
                audioSource.clip = walkClip;
                audioSource.loop = true;
                audioSource.Play();
                isWalkingSoundPlaying = true;
            }
        }
        else
        {
            if (isWalkingSoundPlaying)
            {
                audioSource.Stop();
                isWalkingSoundPlaying = false;
            }
        }
    }

    // ================= JUMP =================
    void Jump()
    {
        if (landingLocked) return;

        // A small constant downward speed keeps the controller pressed to the ground instead of
        // letting gravity pile up while standing.
        if (isGrounded && velocity.y < 0)
            velocity.y = -2f;

        bool jumpPressed = isMobile ? mobileJumpPressed : Input.GetButtonDown("Jump");

        // Walking off a ledge leaves jumpCount at 0, so the first press in the air gets the
        // ground-jump branch.
        if (jumpPressed && jumpCount < maxJumps)
        {
            jumpCount++;
            mobileJumpPressed = false;

            // The first jump cancels crouch and arms HandleLanding through hasJumped.
            if (jumpCount == 1)
            {
                hasJumped = true;
                isCrouching = false;
                animator.SetBool("Crouching", false);
                UpdateCrouchIcon();

                jumpedFromIdle = true;
                animator.SetBool("AllowLand", false);

                velocity.y = isCombat ? SwordjumpForce : jumpForce;
            }
            else if (jumpCount == 2)
            {
                velocity.y = isCombat ? combatDoubleJumpForce : doubleJumpForce;
                animator.SetTrigger("DoubleJump");
            }
        }
    }

    // ================= CROUCH =================
    void HandleCrouch()
    {
        // Crouch only toggles while grounded; in mobile mode the key is ignored and
        // ToggleCrouchMobile is used instead.
        if (!isGrounded) return;

        if (!isMobile && Input.GetKeyDown(crouchKey))
            ToggleCrouch();
    }

    void ToggleCrouch()
    {
        isCrouching = !isCrouching;
        animator.SetBool("Crouching", isCrouching);
        UpdateCrouchIcon();
    }

    void UpdateCrouchIcon()
    {
        if (crouchButtonImage == null) return;
        // The button shows the action it will perform: the stand sprite while crouching and the
        // crouch sprite while standing.
        crouchButtonImage.sprite = isCrouching ? standSprite : crouchSprite;
    }

    // ================= GRAVITY =================
    void ApplyGravity()
    {
        // Gravity accumulates each frame; at -20, velocity.y falls from 0 to about -10 after 0.5 s
        // in the air.
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
    }

    // ================= GROUND =================
    void GroundCheck()
    {
        wasGrounded = isGrounded;
        isGrounded = Physics.CheckSphere(
            groundCheck.position,
            groundDistance,
            groundMask
        );
        // jumpCount only resets while moving down, so on the first frames after takeoff, when the
        // sphere still touches ground but velocity.y is positive, no jumps are restored.
        if (isGrounded && velocity.y < 0)
            jumpCount = 0;
    }

    // ================= LANDING =================
    void HandleLanding()
    {
        if (!hasJumped) return;

        // A landing is the grounded edge after a jump (not grounded last frame, grounded now);
        // falling without a jump never locks.
        if (!wasGrounded && isGrounded)
        {
            hasJumped = false;
            StartCoroutine(LandingCoroutine());
        }
    }

    IEnumerator LandingCoroutine()
    {
        // For landingDelay seconds of scaled time (2 by default), Move and Jump return early while
        // gravity and the other steps keep running.
        landingLocked = true;
        animator.SetBool("LandingLock", true);
        yield return new WaitForSeconds(landingDelay);
        landingLocked = false;
        animator.SetBool("LandingLock", false);
        animator.SetBool("AllowLand", false);
    }

    // ================= ANIMATOR =================
    void UpdateAnimator()
    {
        animator.SetBool("Grounded", isGrounded);
        animator.SetFloat("YVelocity", velocity.y);
    }

    // ================= MODEL OFFSET =================
    void KeepModelCentered()
    {
        if (model == null) return;
        // The model is re-pinned to modelCenterOffset every frame, so any local displacement of
        // the model is undone.
        model.localPosition = modelCenterOffset;
    }

    // ================= 2.5D LOCK =================
    void LockZ()
    {
        if (!lockZAxis) return;
        Vector3 pos = transform.position;
        // Z is snapped after all of this frame's movement, so the character stays on the plane at
        // fixedZ.
        pos.z = fixedZ;
        transform.position = pos;
    }


    // ================= MOBILE BUTTON PRESSES =================
    public void MoveLeft(bool press)
    {
        if (!isMobile) return;
        leftHeld = press;
        UpdateMobileMove();
    }

    public void MoveRight(bool press)
    {
        if (!isMobile) return;
        rightHeld = press;
        UpdateMobileMove();
    }

    void UpdateMobileMove()
    {
        // Holding both buttons or neither gives 0, so opposing presses cancel out.
        if (leftHeld && !rightHeld)
            mobileHorizontal = -1;
        else if (rightHeld && !leftHeld)
            mobileHorizontal = 1;
        else
            mobileHorizontal = 0;
    }

    public void MobileJump()
    {
        if (!isMobile) return;
        mobileJumpPressed = true;
    }

    public void ToggleCrouchMobile()
    {
        if (!isMobile) return;
        if (isGrounded)
            ToggleCrouch();
    }
}
