using UnityEngine;

/// <summary>
/// 攻撃判定。CharacterAttackBehaviour が生成して Init し、触れたキャラクターにダメージを与える。
/// 寿命は生成したクリップが管理する
/// </summary>
public class CharacterAttack : MonoBehaviour
{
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

	void OnTriggerEnter( Collider other )
	{
		// Unity's null check is also true for a destroyed attacker, so hits are then ignored.
		if( m_attackCharacter == null ) {
			return;
		}

		var target = other.GetComponent<StageCharacter>();
		// There is no team check here. Any collider with a StageCharacter is passed to Damage.
		if( target != null ) {
			target.Damage( m_attackCharacter, m_damageType, m_damageRate );
		}
	}
}
