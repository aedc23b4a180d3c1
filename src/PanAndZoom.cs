/*
 * Handles touch camera control while the active scene is "LevelScene": two fingers pinch the
 * orthographic size and one finger pans the camera's local position. Both stay near their starting
 * values. The size stays between one unit below and half a unit above cameraMan.currentOrtSize,
 * and the position stays within one unit of where it was at Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PanAndZoom : MonoBehaviour
{
    public float perspectiveZoomSpeed = 0.01f;   
    public float orthoZoomSpeed = 1f;
    [SerializeField] Camera camera;
    [SerializeField] CameraMan cameraMan;
    Vector3 stockCameraPos;
    void Start()
    {
        stockCameraPos = camera.transform.localPosition;
    }

    void Update()
    {
        if (SceneManager.GetActiveScene().name.Equals("LevelScene"))
        {
            if (Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                // Positive when the fingers move together, which grows the orthographic size.
                // Example: distances of 300 and then 280, with orthoZoomSpeed 1 and a 0.016 s
                // frame, add 20 × 0.016 = 0.32.
                float difference = prevMagnitude - currentMagnitude;
                float step = orthoZoomSpeed * Time.deltaTime;
                if (currentMagnitude > .5f)
                {
                    camera.orthographicSize += difference * step;
                }
                // The clamp runs on every two-finger frame, so a change in
                // cameraMan.currentOrtSize pulls the size back into range.
                camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, cameraMan.currentOrtSize - 1, cameraMan.currentOrtSize + 0.5f);
            }
            else if (Input.touchCount == 1)
            {
                // Moves under 10 pixels on both axes are ignored.
                if (Mathf.Abs(Input.GetTouch(0).deltaPosition.x) > 10 || 
                    Mathf.Abs(Input.GetTouch(0).deltaPosition.y) > 10)
                {
                    float step = orthoZoomSpeed * Time.deltaTime;
                    var pos = camera.transform.localPosition;
                    // The camera moves opposite to the finger, at twice the zoom step.
                    pos.x = Mathf.Clamp(pos.x - Input.GetTouch(0).deltaPosition.x * step *2 , stockCameraPos.x - 1, stockCameraPos.x + 1);
                    pos.y = Mathf.Clamp(pos.y - Input.GetTouch(0).deltaPosition.y * step * 2, stockCameraPos.y - 1, stockCameraPos.y + 1);
                    camera.transform.localPosition = pos;
                }
            }
        }
       
    }
}
