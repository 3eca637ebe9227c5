/*
 * Runs a looping vertical menu of cloned buttons. InitMenues lays out itemCount copies of
 * itemBase, one item height apart, under @Content. While isStop is false, MoveUp and MoveDown
 * repeat a one-slot tween step and clone the end item onto the other end, so the ring never runs
 * out. Pointer events on the arrow buttons and mouse drags in Update clear isStop to start
 * scrolling and set it again on release. Only the item resting at y 0 is made interactable and
 * highlighted, and only while the menu is stopped.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.EventSystems;

//
// CLASS:スクロールメニュー
//
public class ScrollMenu : UIBase
{

	//アイテム数
	[Range(1,10)]//インスペクタで調整できるようになる
	public int itemCount = 4;

	//メニューサイズ
	public RectTransform itemBase;
	//スクロールの時間
	public float 	scrollDuration = 0.5f;
	/// <summary>
	/// ボタンの上に表示する名前
	/// </summary>
	string[] titles = new string[]{"チーム編成","エナジー強化","エナジー進化","エナジーリスト"};

	//アイテム情報
	List<RectTransform> itemList;
	//表示エリアのサイズ
	Vector2 topPosition;
	Vector2 bottomPosition;
	bool isRunning = false;  //EventTriggerで2度読み込みするので防ぐ
	bool isStop = true; //タッチしていなければ動かない
	/// <summary>
	/// Mouse y at the moment of the press; drag direction is judged against it on every frame the
	/// button is held.
	/// </summary>
	float startPos;

	// Use this for initialization
	void Start (){
		InitMenues ();

		//上スクロールボタンが直接押された場合
		EventTrigger eventTrigger_up = this.GetComponentFromName<Button>("@UpButton").gameObject.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		//pointer down
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => {
			isStop = false;
			StartCoroutine(MoveUp());
		});
		eventTrigger_up.triggers.Add(entry);
		//pointer up
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener((data) => {
			isStop = true;
		});
		eventTrigger_up.triggers.Add(entry);

		//下スクロールが直接押された場合
		EventTrigger eventTrigger_down = this.GetComponentFromName<Button>("@DownButton").gameObject.AddComponent<EventTrigger>();
		//pointer down
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => {
			isStop = false;
			StartCoroutine(MoveDown());
		});
		eventTrigger_down.triggers.Add(entry);
		//pointer up
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener((data) => {
			isStop = true;
		});
		eventTrigger_down.triggers.Add(entry);
	}

	void Update ()
	{
		///選択状態切り替え
		if(Input.GetMouseButtonDown(0)){
			startPos = Input.mousePosition.y;
		}
		if(Input.GetMouseButton(0)){
			// While the button is held off the start height, StartCoroutine is called every frame,
			// but isRunning makes each later call return at once.
			if(startPos < Input.mousePosition.y){
				isStop = false;
				StartCoroutine(MoveUp());
			}else if(startPos > Input.mousePosition.y){
				isStop = false;
				StartCoroutine(MoveDown());
			}
		}
		if(Input.GetMouseButtonUp(0)){
			isStop = true;
			startPos = 0;
		}

		if(isStop){
			foreach (var tmp in itemList){
				// The item whose anchored y is exactly 0 is the selected slot.
				if(tmp.anchoredPosition.y == 0){
					tmp.GetComponent<Button>().interactable = true;
					tmp.GetComponent<Image>().color = Color.yellow;
					tmp.GetComponentInChildren<Text>().color = Color.red;
				}else{
					tmp.GetComponent<Button>().interactable = false;
					tmp.GetComponent<Image>().color = Color.gray;
					tmp.GetComponentInChildren<Text>().color = Color.gray;
				}
			}
		}else{
			foreach (var tmp in itemList){
				tmp.GetComponent<Button>().interactable = false;
				tmp.GetComponent<Image>().color = Color.gray;
				tmp.GetComponentInChildren<Text>().color = Color.gray;

			}
		}
	}

	/// <summary>
	/// アイテムを作成
	/// </summary>
	void InitMenues ()
	{
		//アイテム作ってリストに入れる
		itemList = new List<RectTransform> ();
		for (int i = 0; i < itemCount; i++) {
			RectTransform item = GameObject.Instantiate (itemBase, this.GetComponentFromName<RectTransform>("@Content").transform);
			item.name = itemBase.name + i;//名前が必要な場合
			//ひとまず配置してしまう
			item.anchoredPosition = new Vector2 (item.anchoredPosition.x, -(item.sizeDelta.y * i));
			// Titles repeat by index modulo their count, so a fifth item would reuse チーム編成.
			item.GetComponentInChildren<Text>().text = titles[i % titles.Length];
			//デリゲートを登録する
			item.GetComponent<Button>().onClick.AddListener(
				()=>{
					GoAction(item.GetComponent<Button>());
				}
			);
			//リストに追加
			itemList.Add (item);
		}
		// Off-screen slots: topPosition is one height above 0, and bottomPosition is one height
		// below the last item, for example 100 and -400 for four items that are 100 high.
		topPosition = new Vector2 (itemBase.anchoredPosition.x, itemBase.sizeDelta.y);
		bottomPosition = new Vector2 (itemList [itemList.Count - 1].anchoredPosition.x, itemList [itemList.Count - 1].anchoredPosition.y + -itemBase.sizeDelta.y);

		//基本アイテムを隠しておく
		itemBase.gameObject.SetActive (false);
	}

	//１つ上にスクロール
	IEnumerator MoveUp(){
		if (isRunning) {
			yield break;
		}
		while(!isStop){
			// Set only inside the loop, so a call made while isStop is already true returns
			// without marking itself running.
			isRunning = true;

			//最後尾にアイテムを作る
			RectTransform item = GameObject.Instantiate (itemList [0],this.GetComponentFromName<RectTransform>("@Content").transform);
			item.name = itemList [0].name;
			item.anchoredPosition = bottomPosition;
			item.GetComponent<Button>().onClick.AddListener(
				()=>{
					GoAction(item.GetComponent<Button>());
				}
			);
			//リストに追加
			itemList.Add (item);

			Vector2 toPos = topPosition;

			//アニメーション
			Sequence sequence = DOTween.Sequence ();
			// Each item tweens to the previous item's old position, and the first goes to
			// topPosition; positions 0, -100, -200, -300 and -400 become 100, 0, -100, -200 and
			// -300.
			foreach (var tmp in itemList) {
				Vector2 oldPos = tmp.anchoredPosition;
				sequence.Join (tmp.DOAnchorPos (toPos, scrollDuration));
				toPos = oldPos;
			}
			sequence.Play ();
			yield return sequence.WaitForCompletion ();
			// The item pushed to topPosition is destroyed and dropped, which brings the list back
			// to its length.
			Destroy (itemList [0].gameObject);
			itemList.RemoveAt (0);
		}
		isRunning = false;
		yield break;
	}

	//１つ下にスクロール
	IEnumerator MoveDown(){
		if (isRunning) {
			yield break;
		}
		while(!isStop){
			isRunning = true;
			// This is the same list object, so Reverse reorders itemList itself; the loop works
			// from the bottom end and reverses back after removing the item that left.
			List<RectTransform> itemList2 = itemList;
			itemList2.Reverse ();

			RectTransform item = GameObject.Instantiate (itemList2 [0],this.GetComponentFromName<RectTransform>("@Content").transform);
			item.name = itemList2 [0].name;
			item.anchoredPosition = topPosition;
			item.GetComponent<Button>().onClick.AddListener(
				()=>{
					GoAction(item.GetComponent<Button>());
				}
			);
			//リストに追加
			itemList2.Add (item);

			// Mirror of MoveUp: the former last item tweens to bottomPosition, and the clone at
			// topPosition ends at 0.
			Vector2 toPos = bottomPosition;

			//アニメーション
			Sequence sequence = DOTween.Sequence ();
			foreach (var tmp in itemList2) {
				Vector2 oldPos = tmp.anchoredPosition;
				sequence.Join (tmp.DOAnchorPos (toPos, scrollDuration));
				toPos = oldPos;
			}

			sequence.Play ();
			yield return sequence.WaitForCompletion ();
			Destroy (itemList2 [0].gameObject);
			itemList2.RemoveAt (0);
			itemList2.Reverse();
			itemList = itemList2;
		}
		isRunning = false;
		yield break;
	}
	/// <summary>
	/// メニューの移動を実施する
	/// </summary>
	/// <param name="btn">Button.</param>
	void GoAction(Button btn){
		// Only the チーム編成 button has an action; clicks on the other titles do nothing.
		if(btn.GetComponentInChildren<Text>().text == "チーム編成"){
			SceneLoader_TeamEdit.Load(1,1,1);
		}
	}
}
