/*
 * Synchronizes a rotation over a Photon stream and smooths toward the last received value.
 * OnPhotonSerializeView sends the local rotation when writing and stores the peer's rotation when
 * reading. GetRotation is called per frame to move the current rotation toward that stored value
 * as the model says.
 */
using UnityEngine;

public class PhotonTransformViewRotationControl
{
    private PhotonTransformViewRotationModel m_Model;
    private Quaternion m_NetworkRotation;
    
    public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
    {
        m_Model = model;
    }
    
    //Gets the last received network rotation, interpolated as configured
    public Quaternion GetRotation(Quaternion currentRotation)
    {
        switch (m_Model.InterpolateOption)
        {
            default:
            // Enum values outside the three options also fall here and snap to the network
            // rotation.
            case PhotonTransformViewRotationModel.InterpolateOptions.Disabled:
                return m_NetworkRotation;
            case PhotonTransformViewRotationModel.InterpolateOptions.RotateTowards:
                // The speed caps degrees turned per frame: at 180 and 60 frames per second, about
                // 3 degrees each frame.
                return Quaternion.RotateTowards(currentRotation, m_NetworkRotation, m_Model.InterpolateRotateTowardsSpeed * Time.deltaTime);
            case PhotonTransformViewRotationModel.InterpolateOptions.Lerp:
                // The blend fraction is speed times frame time, e.g. 5 × 0.016 ≈ 0.08 of the
                // remaining gap per frame.
                return Quaternion.Lerp(currentRotation, m_NetworkRotation, m_Model.InterpolateLerpSpeed * Time.deltaTime);
        }
    }
    
    
    //Handles reading/writing to the stream
    public void OnPhotonSerializeView(Quaternion currentRotation, PhotonStream stream, PhotonMessageInfo info)
    {
        //Don't need to do anything if synchronization is disabled
        if (m_Model.SynchronizeEnabled == false)
        {
            return;
        }
        
        //Write
        if (stream.isWriting)
        {
            stream.SendNext(currentRotation);
        }
        //Read
        else
        {
            // The cast must match the Quaternion the writing side sent with SendNext.
            m_NetworkRotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
