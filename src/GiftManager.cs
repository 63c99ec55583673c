/*
 * Builds the ordered list of gift products offered for sale and drives showing them.
 * GetCurrentGiftSet rebuilds the list from the "gift" item set on every call, and AddGift filters
 * it by each gift's online switch. Push offers look gifts up by name in that list. Daily
 * availability compares stored timestamps with today's local date. The class is not a
 * MonoBehaviour, so ShowPushGift runs its delay coroutine on GameManager.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic ;

public class GiftManager  
{ 
	List<Item_Product > SortedSet;
	static GiftManager _instance; 
	List<Reward> m_dynamicRewards = new List<Reward>(); 
	Action<bool> m_giftCallback ;

	/// <summary>
	/// The finish handler unsubscribes itself, so each call yields one callback.
	/// </summary>
	public void ShowCollection(Item_Collection collection, Action<bool> callback)
	{
		m_giftCallback = callback;

		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts +=OnFinishedShowingGifts;
		GUIPiece.Get<GUIPiece_Gift>().ShowCollection(collection);
		
	}

	void OnFinishedShowingGifts()
	{
		GUIPiece.Get<GUIPiece_Gift>().FinishedShowingGifts -= OnFinishedShowingGifts;
		
		// Destroys and clears any held Reward objects before reporting true.
		for(int i = 0, count = m_dynamicRewards.Count; i < count; ++i)
		{
			UnityEngine.Object.Destroy(m_dynamicRewards[i]);
		}
		m_dynamicRewards.Clear();

		m_giftCallback(true);
	}


	public static GiftManager Instance {
				get {
						if (_instance == null) {
								_instance = new GiftManager ();
						}  
						return _instance;
				} 
		}

		 
	/// <summary>
	/// GetCurrentGiftSet does not call this; it rebuilds SortedSet with CalculateAndroidGiftOrder.
	/// </summary>
	public void CalculateGiftOrder()
	{
		SortedSet = new List<Item_Product >();
		List<Item> itemSet = ItemManager.Instance.GetItemSet("gift").itemsList;


		string giftNameOrder = Yodo1SDKManager.GetUMOnlineParams("GIFTLIST_ORDER");
        
		if(string.IsNullOrEmpty(giftNameOrder)){
			foreach(Item_Product gift in itemSet)
			{
				AddGift(ref SortedSet,gift);
			}
		}else{
		string[] orders = giftNameOrder.Split(',');
		// Each listed name adds its first matching gift, so unknown names are skipped and unlisted
		// gifts left out; e.g. "B,A" yields B then A.
		for(int i=0;i<orders.Length;i++){

			foreach(Item_Product gift in itemSet)
			{
					if(orders[i].Equals(gift.name)){ 
						AddGift(ref SortedSet,gift );
						break;
					}
			}
		}
		}

		//先从中挑出未购买商品
		SortOwnGift();
	} 

	/// <summary>
	/// Hidden gifts are dropped. Unbought gifts, and repeat-purchase gifts once DailyGift reports a
	/// new day, are sorted by ascending Order; owned gifts follow in item-set order.
	/// </summary>
	public void CalculateAndroidGiftOrder (){
		SortedSet = new List<Item_Product>();
		
		List<Item_Product> CanbuyList = new List<Item_Product>();
	 
		List<Item_Product> AlreadyList = new List<Item_Product>();

		List<Item> itemSet = ItemManager.Instance.GetItemSet("gift").itemsList;
		for( int i=0;i<itemSet.Count;i++){
			if(itemSet[i] != null && itemSet[i] is Item_Product){

				
				//隐藏礼包处理
				if( itemSet[i].Hidden)
				{
					continue;
				}
				
				Item_Product gif = itemSet[i] as Item_Product ;

				if(!SaveGameManager.GetGiftItemStatus(gif.name) || ( gif.BuyMultiTimes && Instance.DailyGift()) )
				{
					CanbuyList.Add(gif);
				}
				else
				{ 
					AlreadyList.Add( gif );
				}
			}
		} 	

		//未购买礼包排序
		if(CanbuyList.Count > 0){
		CanbuyList.Sort(new Comparison<Item_Product >((Item_Product A,Item_Product B) => 
		{
			if(A.Order == B.Order ){return 0;}
			return A.Order.CompareTo( B.Order );
		}));}
			
		CanbuyList.AddRange(AlreadyList);  

		foreach(Item_Product gift in CanbuyList)
		{
			AddGift(ref SortedSet,gift);
		}
	}

	/// <summary>
	/// Puts unbought gifts (false, 0) before bought ones (1); e.g. true, false, true sorts to
	/// false, true, true.
	/// </summary>
	void SortOwnGift(){

		SortedSet.Sort(new Comparison<Item_Product >((Item_Product a,Item_Product b) => {
			 
				if(	!SaveGameManager.GetGiftItemStatus(b.name) &&  !SaveGameManager.GetGiftItemStatus(a.name)){return 0;}			 
				return Convert.ToInt32( SaveGameManager.GetGiftItemStatus(a.name)).CompareTo( Convert.ToInt32(SaveGameManager.GetGiftItemStatus(b.name)) );
		}));
	}

	/// <summary>
	/// A gift with no control key is always kept; one with a key is kept only while that switch is
	/// on.
	/// </summary>
	void AddGift(  ref List<Item_Product> sortedSet , Item_Product  gift){
		if(!string.IsNullOrEmpty(gift.onlineControlParam))
		{
			if(UmengOnlineConfig.GetSwitchByKey(gift.onlineControlParam)){
				sortedSet.Add(gift);
			}
		}else{  
			sortedSet.Add(gift); 
		} 
	}

	public List<Item_Product > GetCurrentGiftSet()
	{ 
		CalculateAndroidGiftOrder ();

		return SortedSet;
	}
	
	//pushGift 选择礼包
	public Item_Product GetGiftByItemName(string itemName)
	{
		// First exact name match or null; hidden or switched-off gifts are never found.
		foreach (Item_Product gift in GetCurrentGiftSet())
		{
			if (string.Equals(gift.name, itemName))
			{
				return gift;
			}
		}
		return null;
	}

	
	//push 通知背景图片时的匹配原则
	public Item_Product GetPushGiftByName(string giftName)  
	{
		foreach (Item_Product gift in GetCurrentGiftSet())
		{ 
			if(string.Equals(gift.name, giftName))
			{
				return gift;
			}
		} 
		return null; 
	}

	/// <summary>
	/// 是否可以买免费礼包 UMlock 前提
	/// </summary>
	/// <returns></returns>
	public bool GetDailyGiftStatus()
	{
		// False unless QGiftBag is set; then true when no purchase time is stored or it is from an
		// earlier day.
		if(SaveGameManager.QGiftBag)
		{ 
			if(string.IsNullOrEmpty(SaveGameManager.HasBoughtedNewPlayerGift))
			{
				return true;
			}

			return IsPassDay(SaveGameManager.HasBoughtedNewPlayerGift);
		}

		return false;
	}

	/// <summary>
	/// "小于" 判断
	/// </summary> 
	public bool IsPassDay(string time)
	{
		// Convert.ToDateTime throws on unparsable text. Only dates are compared, so a time from
		// earlier today gives false and one from yesterday gives true.
		DateTime dt1 = Convert.ToDateTime(time);
		return DateTime.Now.Date > dt1.Date;
	}

	public bool DailyGift()
	{
		if (string.IsNullOrEmpty(SaveGameManager.GiftTime))
		{
			return true;
		}

		return IsPassDay(SaveGameManager.GiftTime);
	}


	//倒计时
	public string formatTime;  // 时间转换后
	public IEnumerator DoCountDown(UILabel label, int timer)
	{
		//这里会继续等待t秒，时间到后继续执行。    
		while (timer >= 1)
		{ 
			// The label updates after each one-second wait; e.g. timer 3 shows 2, 1, then 0, and
			// the starting value is never shown.
			timer--;
			yield return new WaitForSeconds(1.0f);
			//标签显示
			label.text = GetformatTime(timer);
		}
	}

	/// <summary>
	/// 秒数转为 hh 时 mm 分
	/// </summary> 
	public string GetformatTime(int timer)
	{
		formatTime = string.Empty;
		int second, minute;
		int hour = timer / 3600;
		// e.g. 3725 gives hour 1 and minute 2, padded to "01" and "02".
		minute = timer % 3600 / 60;
		second = timer % 3600 % 60;

		string h, m, s;
		h = hour.ToString("d2");
		m = minute.ToString("d2");
		s = second.ToString("d2");

		formatTime += h;
		formatTime += " 时 ";
		formatTime += m;
		formatTime += " 分 ";

		return formatTime;
	} 

	public void ShowPushGift(float delaytime) {
        if (Yodo1SDKManager.GetUMOnlineParams("SWITCH_PUSH_GIFT").Equals("on"))
        {
            float delayPushTime;

            string t = Yodo1SDKManager.GetUMOnlineParams("DelayPushTime");
            // An empty value means 300 seconds, else float.Parse throws on non-numeric text; e.g.
            // "120" allows the push only after 120 seconds since startup.
            if (t.Equals(string.Empty))
            {
                delayPushTime = 300;
            }
            else
            {
                delayPushTime = float.Parse(t);
            }

            if (UnityEngine.Time.time > delayPushTime)
            { 
                string key = Yodo1SDKManager.GetUMOnlineParams("GetCurrentGift");

                Item_Product gift = GetPushGiftByName(key);
                if (gift)
                {
                    //是否为购买多次类型
                    if (!SaveGameManager.GetGiftItemStatus(gift.name) || gift.BuyMultiTimes)
                    {
                        GUIPiece.Get<GUIPiece_BuyGift>().init(gift.name);
                        string eventName = "PUSH_GIFT_" + gift.name;
                        Yodo1SDKManager.EventWithJson(eventName, string.Empty);

                        // The panel is initialised now but shown only after delaytime seconds.
                        GameManager.Instance.StartCoroutine(delayShow(delaytime));

                        Yodo1SDKManager.EventWithSwitchScreenAndType("PUSH_GIFT", Yodo1SDKManager.EventKind.NONE, string.Empty);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("----Yodo1 Log: already has bought gift [" + gift.name + "]");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("----Yodo1 Log: error key [" + key + "]");
                }
            }
        }
	}

	public IEnumerator delayShow(float time)
	{
		yield return new WaitForSeconds(time);
		GUIPiece.Get<GUIPiece_BuyGift>().Show("Gift_Push");
	}

    public void StopGiftManagerCoroutines()
    {
        // Stops every coroutine on GameManager, including its login wait.
        GameManager.Instance.StopAllCoroutines();
    }
}
