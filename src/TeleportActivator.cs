/*
 * Shows one controller's teleport ray only while its trigger button is held. Each frame it reads
 * the trigger from the device at inputSource, then enables the ray interactor, its line renderer,
 * its line visual and the ray object while hiding notRay, or reverses all of that on release.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

    public class TeleportActivator : MonoBehaviour
    {
        [SerializeField] private GameObject ray;
        [SerializeField] private GameObject notRay;
        public float activationThreshold = 0.1f;
        public InputHelpers.Button tpActivationButton;
        [SerializeField] private XRRayInteractor r1;
        [SerializeField] private LineRenderer r2;
        [SerializeField] private XRInteractorLineVisual r3;
        public XRNode inputSource; //what hand is teh controller on          
        
        bool CheckInput()
        {
            InputDevice device = InputDevices.GetDeviceAtXRNode(inputSource);
            // If the device is absent or the feature can't be read, val stays false and the ray is
            // hidden.
            device.TryGetFeatureValue(CommonUsages.triggerButton, out bool val);
            return val;
        }

        void Update()
        {
            if (CheckInput())       //if triggered ray is allowed to be on
            {
                r1.enabled = true;
                r2.enabled = true;
                r3.enabled = true;
                ray.SetActive(true);
                notRay.SetActive(false);
            }
            else                    //otherwise its turned off including the holder
            {
                r1.enabled = false;
                r2.enabled = false;
                r3.enabled = false;
                ray.SetActive(false);
                notRay.SetActive(true);
            }
        }
    }
