using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// Thumb displacement scaled to the unit circle. For example, the thumb at (20,0) with radius
    /// 40 gives (0.5,0).
    /// </summary>
    public Vector2 offset
    {
        get
        {
            if (thumb.anchoredPosition.magnitude < radius)
                return thumb.anchoredPosition / radius;

            return thumb.anchoredPosition.normalized;
        }
    }

    //Ручка джостика
    public RectTransform thumb;
    //Альтернативная скорость возвращениея ручки в центр
    public Vector2 autoReturnSpeed = new Vector2(4, 4);
    //Флаг того, что на джостик сейчас нажали
    [HideInInspector]
    public bool isMoving = false;

    //Флаг того, что ручка вернулась в центр
    [HideInInspector]
    public bool isReturned = true;
    //Радиус джостика
    public float radius = 40f;
    //Переменная для новых версий - мультитача (на тот случай, если ручку нажмут два пальца)
    [HideInInspector]
    public int pointerID = -1;
    //Ссылка на канвас
    public RectTransform _canvas;

    /// <summary>
    /// Only the first pointer claims the stick. A second finger's press is ignored while one is
    /// held.
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        //pointerID - переменная для сбоев с мультитачем, то есть, если ручку одновременно нажали два пальца
        if (!isMoving)
            pointerID = eventData.pointerId;
        else
            return;

        isMoving = true;
        isReturned = false;
        //Кэшируем смещение joystick'a
        Vector2 thumbPosition = GetJoystickOffset(eventData);
        //Пытаемся двигать джойстик - будь он неправ :D
        thumb.anchoredPosition = thumbPosition;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        // Drags from any pointer other than the owner are ignored.
        if (pointerID != eventData.pointerId)
            return;

        //Кэшируем смещение joystick'a
        Vector2 thumbPosition = GetJoystickOffset(eventData);
        //Пытаемся двигать джойстик - будь он неправ :D
        thumb.anchoredPosition = thumbPosition;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (pointerID != eventData.pointerId)
            return;

        isMoving = false;
        // isReturned stays false, so Update eases the thumb back.
        isReturned = false;
        // -1 means no pointer owns the stick.
        pointerID = -1;
    }

    //Если используете оффсет для своей игры - обязательно дополнительная проверка, чтобы оффсет не улетел полностью в сторону!
    private Vector2 GetJoystickOffset(PointerEventData eventData)
    {
        Vector3 newPos;

        //Пересчитываем экранные координаты, мало ли они улетели куда не надо, ведь мы работаем со смещением
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_canvas, eventData.position, eventData.pressEventCamera, out newPos))
        {
            // Places the thumb at the pointer in world space, then reads it back relative to its
            // parent. If the point misses the canvas plane, the thumb keeps its last spot.
            thumb.position = newPos;
        }

        //Смещение джостика
        Vector2 thumbPosition = thumb.anchoredPosition;

        if (thumbPosition.magnitude > radius)
        {
            // Pinned to the circle's edge.
            thumbPosition = thumbPosition.normalized * radius;
            thumb.anchoredPosition = thumbPosition;
        }
        return thumbPosition;
    }

    void Start()
    {
        //Не все одинаково обрабатывают pivot джойстика, поэтому вот вам дополнительный фикс
        RectTransform trans = GetComponent<RectTransform>();
        trans.pivot = Vector2.one * 0.5f;
        // Parenting here makes the thumb's anchoredPosition relative to this stick.
        thumb.transform.SetParent(transform);
    }

    /// <summary>
    /// Each frame the thumb loses autoReturnSpeed * deltaTime of its offset. At speed 4 and 60 fps
    /// that is about 6.7%. Once it is within 0.05 of the centre it counts as returned and stops
    /// easing.
    /// </summary>
    void Update()
    {
        //Флаг того, что ручка вернулась в центр
        if (Vector2.Distance(thumb.anchoredPosition, Vector2.zero) < 0.05f)
            isReturned = true;

        //Плавный возврат ручки в центр
        if (!isMoving && !isReturned)
            thumb.anchoredPosition -= new Vector2(thumb.anchoredPosition.x * autoReturnSpeed.x, thumb.anchoredPosition.y * autoReturnSpeed.y) * Time.deltaTime;
    }
}
