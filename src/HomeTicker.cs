/*
 * Scrolls a single-line message to the left and destroys itself once it has moved past its own
 * width plus endSpace. isShow turns true after the ticker has travelled that same distance from
 * its start position.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class HomeTicker : UIBase {

	public bool isShow{ get; private set; }
	public float speed;
	Vector2 startPos;

	public float endSpace = 120;

	public void Init( string message, Vector2 pos ){
		isShow = false;
		GetComponent<RectTransform>().anchoredPosition = pos;
		startPos = pos;
		// Line breaks are removed so the text stays on one line.
		GetComponent<UnityEngine.UI.Text>().text = message.Replace("\r",string.Empty).Replace("\n",string.Empty);
		StartCoroutine( IETickerPlay() );
	}
	
	IEnumerator IETickerPlay(){
		
		Vector2 pos = GetComponent<RectTransform>().anchoredPosition;
		
		while(pos.x > -(GetComponent<RectTransform>().sizeDelta.x+endSpace) ){
			
			if( !isShow){
				if( Vector2.Distance( startPos , GetComponent<RectTransform>().anchoredPosition ) > GetComponent<RectTransform>().sizeDelta.x + endSpace){
					isShow = true;	
				}
			}
			
			// Speed is scaled by 100 per second. For example, speed 1.5 moves 150 units each
			// second, whatever the frame rate.
			pos += Vector2.left * speed * 100 * Time.deltaTime;
			GetComponent<RectTransform>().anchoredPosition = pos;
			yield return null;
		}
		
		Destroy( gameObject );
	}
}
