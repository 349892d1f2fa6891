/*
 * Sends scale over a Photon stream and moves toward the last received scale. The writer sends its
 * current scale, the reader stores it, and GetScale steps toward it each frame.
 */
using UnityEngine;

public class PhotonTransformViewScaleControl
{
    private PhotonTransformViewScaleModel m_Model;
    /// <summary>
    /// Starts at unit scale, so before the first value arrives GetScale pulls toward (1,1,1).
    /// </summary>
    private Vector3 m_NetworkScale = Vector3.one;
    
    public PhotonTransformViewScaleControl(PhotonTransformViewScaleModel model)
    {
        m_Model = model;
    }
    
    public Vector3 GetScale(Vector3 currentScale)
    {
        switch (m_Model.InterpolateOption)
        {
            default:
            // Disabled and any unrecognized value snap straight to the stored network scale.
            case PhotonTransformViewScaleModel.InterpolateOptions.Disabled:
                return m_NetworkScale;
            case PhotonTransformViewScaleModel.InterpolateOptions.MoveTowards:
                // The speed caps distance per frame, e.g. 1 per second at 60 frames per second is
                // about 0.017 per frame.
                return Vector3.MoveTowards(currentScale, m_NetworkScale, m_Model.InterpolateMoveTowardsSpeed * Time.deltaTime);
            case PhotonTransformViewScaleModel.InterpolateOptions.Lerp:
                return Vector3.Lerp(currentScale, m_NetworkScale, m_Model.InterpolateLerpSpeed * Time.deltaTime);
        }
    }
    
    
    //Handles reading/writing to the stream
    public void OnPhotonSerializeView(Vector3 currentScale, PhotonStream stream, PhotonMessageInfo info)
    {
        //Don't need to do anything if synchronization is disabled
        if (m_Model.SynchronizeEnabled == false)
        {
            return;
        }
        
        if (stream.isWriting)
        {
            stream.SendNext(currentScale);
        }
        //My remote avatar
        else
        {
            // The cast must match the Vector3 the writer sent.
            m_NetworkScale = (Vector3)stream.ReceiveNext();
        }
    }
}
