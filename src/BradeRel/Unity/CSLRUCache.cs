using System.Collections.Generic;


namespace BradeRel.Unity
{
	/// <summary>
	/// 容量を超えると最も長く使われていないものから捨てるキャッシュ
	/// </summary>
	public class CSLRUCache<TKey, TValue>
	{
		/// <summary>
		/// With capacity 0, every Add evicts the entry it just stored, leaving the cache empty.
		/// </summary>
		private uint m_capacity;
		private Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> m_map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
		private LinkedList<KeyValuePair<TKey, TValue>> m_list = new LinkedList<KeyValuePair<TKey, TValue>>();

		public CSLRUCache(uint capacity)
		{
			m_capacity = capacity;
		}

		protected CSLRUCache()
			: this(0)
		{
		}

		/// <summary>
		/// 無ければ default を返す. 見つかったものは最新扱いになる.
		/// </summary>
		public TValue Get(TKey key)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			// A miss returns default, which looks the same as a stored default value.
			if( !m_map.TryGetValue( key, out node ) ) {
				return default(TValue);
			}
			m_list.Remove( node );
			// The front of the list is the most recent use and the back is the next to evict.
			m_list.AddFirst( node );
			return node.Value.Value;
		}

		/// <summary>
		/// 同じキーは置き換える
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			// The old node is unlinked first so the key never has two list entries.
			if( m_map.TryGetValue( key, out node ) ) {
				m_list.Remove( node );
			}
			node = m_list.AddFirst( new KeyValuePair<TKey, TValue>( key, value ) );
			m_map[key] = node;

			// For example, with capacity 2: add A, add B, Get A, add C evicts B.
			while( m_list.Count > m_capacity ) {
				m_map.Remove( m_list.Last.Value.Key );
				m_list.RemoveLast();
			}
		}
	}
}
