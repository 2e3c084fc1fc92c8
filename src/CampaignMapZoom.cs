/*
 * Pinch-zooms the campaign map on touch devices by scaling this transform between 1 and 2. Panning
 * is handed to pScroll only while zoomed in; at minimum zoom scrolling is off and the map snaps
 * back to the resting position pPos. Disabling saves the zoom and position and resets the scale,
 * and re-enabling restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMapZoom : MonoBehaviour {
    public RectTransform pRect;
    public ScrollRectOV pScroll;

    /// <summary>
    /// Negative because the pinch difference below is previous distance minus current distance:
    /// spreading the fingers gives a negative difference, which this turns into a zoom increase.
    /// </summary>
    float zoomSpeed = -4;
    float currentZoom = 1;

    float maxZoom = 2;

    float minZoom = 1;

    Vector3 pPos;

    bool isSaveZoom = false;
    Vector3 savePos;
    float saveZoom;

    private bool pTwoTouch = false;

    void OnEnable() {
        if (isSaveZoom) {
            currentZoom = saveZoom;
            setZoom();
            transform.localPosition = savePos;
        } else if (!MainMenu.i().pPhoneFirstUser) {
            pPos = transform.localPosition*1f;
        }
    }

    public void setPhoneZoom(bool value) {
        MainMenu.i().pPhoneFirstUser = true;
        pPos = transform.localPosition * 1f;
        if (value) {
            currentZoom = maxZoom;
            setZoom();

            transform.localPosition = Vector3.zero;
        }
    }

    void OnDisable() {
        savePos = transform.localPosition*1f;
        saveZoom = currentZoom;
        isSaveZoom = true;

        resetZoom();
    }

    void resetZoom() {
        currentZoom = minZoom;
        setZoom();
    }

    void setZoom() {
        transform.localScale = currentZoom * Vector3.one;

        pScroll.enabled = currentZoom > minZoom;
        if (!pScroll.enabled) {
            transform.localPosition = pPos;
        }
    }

    void Update() {

        if (!DomConfig.getZoom() || MainMenu.i().pAdventures.campaignSubMap.gameObject.activeSelf) {
            return;
        }

        if (Input.touchCount == 2) {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Normalised by half the screen height. For example, on a 1000-pixel-high screen,
            // fingers spreading 100 pixels give -100/500 = -0.2, times -4 = +0.8, so zoom 1
            // becomes 1.8 before clamping to 1..2.
            deltaMagnitudeDiff = deltaMagnitudeDiff/(Screen.height*0.5f);

            currentZoom += deltaMagnitudeDiff * zoomSpeed;
            if (currentZoom > maxZoom) {
                currentZoom = maxZoom;
            } else if (currentZoom < minZoom) {
                currentZoom = minZoom;
            }
            transform.localScale = currentZoom * Vector3.one;

            // Scrolling stays off during the pinch; once both fingers lift, setZoom re-enables it
            // if the zoom stayed above 1.
            pScroll.enabled = false;
            pScroll.FixPos();
            pTwoTouch = true;
        } else if (pTwoTouch) {
            if (Input.touchCount == 0) {
                pTwoTouch = false;
                setZoom();
            }
        }
    }
}
