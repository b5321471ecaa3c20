/*
 * Moves an XR rig with a CharacterController from one controller's thumbstick. Update polls the
 * stick each frame, and FixedUpdate turns it into horizontal movement relative to the facing of
 * the camera floor offset object. Gravity is then applied unless a sphere cast finds ground below.
 * The XROrigin and the CharacterController must be on the same object.
 */
using UnityEngine;
using UnityEngine.XR;
using Unity.XR.CoreUtils;


    public class ContiniousMovement : MonoBehaviour
    {
        public float speed = 1;
        public XRNode inputSource;
        [SerializeField] private float additionalHeight = 0.2f;        //this modifies the capsule held when walking a lil bit
        [SerializeField] private float gravity = -9.81f;               //self-defined gravity
        private XROrigin rig;                                           //this is the rig of the camera offset things, where the camera is?
        private Vector2 inputAxis;                                     //we get the movement from two axis
        private CharacterController character;
        [SerializeField] private LayerMask groundLayer;
        private float fallingSpeed;
        void Start()
        {
            character = GetComponent<CharacterController>();
            rig = GetComponent<XROrigin>();
        }

        // Update is called once per frame
        void Update()
        {
            //TryGetFeatureValue is same as input.GetButtonDown for some reason unity has seaparate scripts for vr and the same inputs
            InputDevices.GetDeviceAtXRNode(inputSource).TryGetFeatureValue(CommonUsages.primary2DAxis, out inputAxis);
        }

    private void FixedUpdate()
    {
        // Only the yaw is kept, so pitch doesn't tilt movement; e.g. a yaw of 90 degrees turns
        // stick forward (0,1) into world +X.
        Quaternion headYaw = Quaternion.Euler(0, rig.CameraFloorOffsetObject.transform.eulerAngles.y, 0);       //this is a rotaion is, where camera of the player is looking at
        Vector3 direction = headYaw * new Vector3(inputAxis.x, 0, inputAxis.y);                     //with quanterion we calculate


        // speed is in units per second, scaled by the fixed time step.
        character.Move(direction * Time.fixedDeltaTime * speed);    //move the character controller

        // Falling speed is reset on the ground, so it doesn't build up while standing.
        if (CheckGrounded())          //if grounded we dont want to make the player fall
        {
            fallingSpeed = 0;
            return;
        }
        // Speed grows by gravity every step; e.g. five 0.02 s steps bring it to about -0.98.
        fallingSpeed += gravity * Time.fixedDeltaTime;
        character.Move(Vector3.up * fallingSpeed * Time.fixedDeltaTime);    //otherwise the player falls
        
    }

    //grounded checker
    bool CheckGrounded()
    {
        var radius = character.radius;      
        Vector3 pos= transform.TransformPoint(character.center);
        // The sphere starts at the capsule centre and travels down by center.y plus 0.01; only
        // colliders in groundLayer count as ground.
        float checkDistance = ((character.center.y + 0.01f));//check radius that shoud be somwhow teh same is the capsule
        RaycastHit hit;
        bool grounded=Physics.SphereCast(pos, radius, Vector3.down, out hit, checkDistance, groundLayer);
        return grounded;
    }
    }
