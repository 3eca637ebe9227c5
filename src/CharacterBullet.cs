using UnityEngine;

public class CharacterBullet : MonoBehaviour
{
	public GameObject RootObject;

	private UnityEngine.Playables.PlayableDirector		m_playable;

	private StageCharacter m_attackCharacter;
	private HERO.CharacterDamageType m_damageType;
	private float m_damageRate;

	public void Init( StageCharacter attackCharacter
					, HERO.CharacterDamageType damageType
					, float damageRate
					)
	{
		m_attackCharacter = attackCharacter;
		m_damageType = damageType;
		m_damageRate = damageRate;
	}

	void OnTriggerEnter(Collider other)
	{
		// Hits before Init are ignored.
		if( m_attackCharacter == null ) {
			return;
		}

		var target = other.GetComponent<StageCharacter>();
		// Colliders without a StageCharacter are ignored.
		if( target != null ) {
			target.Damage( m_attackCharacter, m_damageType, m_damageRate );
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		m_playable = GetComponent<UnityEngine.Playables.PlayableDirector>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_playable == null ) {
			return;
		}

		// Any state other than Playing, including a director that has not started, destroys the
		// bullet.
		if( m_playable.state == UnityEngine.Playables.PlayState.Playing ) {
			return;
		}

		// Removes RootObject when set, otherwise only this object.
		if( RootObject != null ) {
			Destroy( RootObject );
		}else{
			Destroy( this.gameObject );
		}
	}
}
