/*
 * Flies straight along the x axis at a fixed speed and destroys itself 15 seconds after it is
 * created. Init must be called to set the direction, since the velocity is zero until then.
 */
using UnityEngine;

public class Aircraft : MonoBehaviour
{

    int _direction;
    Transform _transform;
    Vector3 vector3Speed;
    float moveSpeed = 500f * BaseData.BASESPEED;

    void Awake () {
        _transform = transform;
        Destroy(this.gameObject, 15.0f);
    }

    public void Init(int dir, Vector3 tarPos)
    {
        _direction = dir;
        // With dir of -1 the x scale becomes -1, which mirrors the sprite, and the velocity on the
        // next line points left.
        _transform.localScale = new Vector3(_direction, 1, 1);
        vector3Speed = Vector3.right * _direction * moveSpeed;
        So.und.playSound(Resources.Load("Sound/4_Fire/M5_M6") as AudioClip, _transform.position);
    }

    private void BuildBody()
    {
        PackedSprite ps = this.GetComponent<PackedSprite>();
        if (_direction == DIRECTION.RIGHT)
        {
            ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CW);
        }
        else
        {
            ps.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
        }
        ps.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
    }

    void Update()
    {
        _transform.Translate(vector3Speed * Time.deltaTime);

    }









}
