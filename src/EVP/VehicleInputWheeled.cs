/*
 * Turns Rewired player input, or an automatic drive toward a target transform, into steer,
 * throttle and brake values written onto a VehicleController every frame. Boarding and leaving
 * toggle a RigidbodyPause and this component's enabled state, and the VehicleManager is told when
 * deactivation finishes. Each Update returns early when neither auto-driving nor boarded, zeroes
 * control while a menu or chat is open, handles firing, and then maps forward and reverse amounts
 * to throttle and brake, either by the vehicle's current speed or by a Ctrl-key modifier.
 */
using UnityEngine;

namespace EVP
{
    public class VehicleInputWheeled : MonoBehaviour
    {
        private VehicleController VehicleController;
        private VehicleManager vehicleManager;
        private RigidbodyPause rigidbodyPause;

        public bool continuousForwardAndReverse = true;

        public float deccelerationAmount = 0.15f;

        public bool autoFire;
        public float autoFireRate = 0.2f;
        private float nextFire;

        public bool autoDrive;
        public Transform autoDriveTarget;
        public float autoDriveSpeed = 0.5f;

        private void Awake()
        {
            VehicleController = GetComponent<VehicleController>();
            vehicleManager = GetComponent<VehicleManager>();
            rigidbodyPause = GetComponent<RigidbodyPause>();

            // autoDrive is copied to the manager only here, so changing it later does not update
            // the manager.
            vehicleManager.autoDriveMode = autoDrive;
        }

        public void SetIsBoarded(bool boarded)
        {
            if (boarded)
                ActivateVehicle();
            else
                DeactivateVehicle();
        }

        public void ActivateVehicle()
        {
            rigidbodyPause.SetPauseOn(false);
            this.enabled = true;
        }

        public void DeactivateVehicle()
        {
            // Refusing while boarded means the delayed call queued by BeginFlipVehicle does
            // nothing if the player boards within those 3 seconds.
            if (vehicleManager.isBoarded) return;

            rigidbodyPause.SetPauseOn(true);
            this.enabled = false;
            vehicleManager.OnFinishDeactivateVehicle();
        }

        public void BeginFlipVehicle()
        {
            transform.position += Vector3.up * 2;
            // Rebuilding the rotation from the current forward with world up removes any roll
            // while keeping heading and pitch.
            transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
            ActivateVehicle();
            Invoke("DeactivateVehicle", 3);
        }

        bool isFiring
        {
            get
            {
                // With autoFire, holding the button keeps firing at the cooldown rate set in
                // Update; otherwise only the press frame fires. Holding Sprint blocks both, and
                // auto-drive without autoFire never fires.
                if (autoFire)
                    return PlayerInput.RewiredPlayer.GetButton("Fire") && !PlayerInput.RewiredPlayer.GetButton("Sprint");

                if (!autoDrive)
                    return PlayerInput.RewiredPlayer.GetButtonDown("Fire") && !PlayerInput.RewiredPlayer.GetButton("Sprint");

                return false;
            }
        }

        float currentForwardAmount
        {
            get
            {
                if (!autoDrive)
                    return PlayerInput.RewiredPlayer.GetAxis("Move Vertical");

                // Auto-drive pushes forward at a constant autoDriveSpeed while more than 10 units
                // from the target and stops pushing inside that radius.
                return Vector3.Distance(transform.position, autoDriveTarget.position) > 10 ? autoDriveSpeed : 0;
            }
        }

        float currentReverseAmount
        {
            get
            {
                if (!autoDrive)
                    return -PlayerInput.RewiredPlayer.GetAxis("Move Vertical");

                var distanceToTarget = Vector3.Distance(transform.position, autoDriveTarget.position);

                // Near the target reverse ramps down with distance: at 2 units Lerp(1, 0, 0.2)
                // gives 0.8, at 10 or more it gives 0, so at exactly 10 both forward and reverse
                // are 0.
                return distanceToTarget < 10 ? Mathf.Lerp(1, 0, distanceToTarget / 10) : 0;

            }
        }

        float currentSteerAmount
        {
            get
            {
                if (!autoDrive)
                    return PlayerInput.RewiredPlayer.GetAxis("Move Horizontal");

                var dirToTarget = (autoDriveTarget.position - transform.position).normalized;
                // Dot of the right vector with the target direction is +1 when the target is fully
                // to the right, -1 fully left, and 0 straight ahead or straight behind, so a
                // target directly behind produces no steering.
                var dot = Vector3.Dot(transform.right, dirToTarget);

                return dot;
            }
        }

        void KillInput()
        {
            VehicleController.steerInput = 0.0f;
            VehicleController.throttleInput = 0.0f;
            // Full brake with no throttle or steer holds the vehicle still while input is blocked.
            VehicleController.brakeInput = 1.0f;
        }

        private void Update()
        {
            if (!autoDrive && !vehicleManager.isBoarded) return;

            // KillInput runs on every frame the menu or chat stays open, overriding anything
            // written earlier.
            if (PlayerGUI.IsInMenu || ChatPanel.IsChatActive)
            {
                KillInput();

                return;
            }

            // While the autoFire cooldown runs only firing is skipped; steer, throttle and brake are still written below.
            if (isFiring && !(autoFire && Time.time < nextFire))
            {
                // The cooldown stamp is only checked when autoFire is on.
                nextFire = Time.time + autoFireRate;

                if (PlayerInput.RewiredPlayer.GetButton("Zoom"))
                    vehicleManager.vehicleModule.FireWeaponWithCameraAim();
                else
                    vehicleManager.vehicleModule.FireWeapon();
            }

            float steerAmount = Mathf.Clamp(currentSteerAmount, -1.0f, 1.0f);
            float forwardAmount = Mathf.Clamp01(currentForwardAmount);
            float reverseAmount = Mathf.Clamp01(currentReverseAmount);

            float m_ThrottleInput = 0f;
            float m_BrakeInput = 0f;

            if (continuousForwardAndReverse)
            {
                float epsilon = 0.1f;
                float deccelerationEpsilon = 0.1f;

                // Above 0.1 forward speed, forward input is throttle and reverse input becomes
                // brake; e.g. forward 0.05 and reverse 0.6 give throttle 0.05 and brake 0.6.
                if (VehicleController.speed > epsilon)
                {
                    //Speed is positive (going forward).

                    m_ThrottleInput = forwardAmount;

                    if (m_ThrottleInput < deccelerationEpsilon)
                    {
                        if (reverseAmount > deccelerationEpsilon)
                            m_BrakeInput = reverseAmount;
                        else
                            m_BrakeInput = deccelerationAmount; //Apply a small brake so the vehicle slows down when there's no inputs.
                    }
                }
                else if (reverseAmount > deccelerationEpsilon)
                {
                    //Reverse input while stopped or going reverse.

                    m_ThrottleInput = -reverseAmount;
                    // Negative throttle is what drives the vehicle backward.
                    m_BrakeInput = 0f;
                }
                else if (forwardAmount > deccelerationEpsilon)
                {
                    //Speed is around 0. Decide if the vehicle is going forward or reverse depending on the player input.

                    if (VehicleController.speed < -epsilon)
                    {
                        //Vehicle is actually going reverse.

                        m_ThrottleInput = 0;
                        // Moving backward faster than 0.1 while pressing forward brakes first;
                        // once speed rises above -0.1 the else branch applies forward throttle.
                        m_BrakeInput = forwardAmount;
                    }
                    else
                    {
                        m_ThrottleInput = forwardAmount;
                        m_BrakeInput = 0;
                    }
                }
                else m_BrakeInput = 0.3f;  // Apply a strong brake when there's no input.
            }
            else
            {
                // Check control input.
				bool shift = Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl);
                // Holding Ctrl turns the reverse amount into backward throttle; otherwise reverse
                // only brakes.
                if (!shift)
                {
                    m_ThrottleInput = forwardAmount;
                    m_BrakeInput = reverseAmount;
                }
                else
                {
                    m_ThrottleInput = -reverseAmount;
                    m_BrakeInput = 0f;
                }
            }
            // All three values are written together on each frame that reaches this point.
            VehicleController.steerInput = steerAmount;
            VehicleController.throttleInput = m_ThrottleInput;
            VehicleController.brakeInput = m_BrakeInput;
        }
    }
}
