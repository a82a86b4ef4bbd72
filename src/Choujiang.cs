/*
 * Runs the lottery wheel. Start fills each slot with the icon and text of the matching
 * LevelLoader.choujiangItems entry. Operate handles key 4 (spin) and key 6 (close). A spin spends
 * one ticket, picks an item by weighted roll, pays the reward at once, then turns the wheel and
 * offers another spin while tickets remain.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Choujiang : MonoBehaviour {
	public GameObject[] items;
	// Use this for initialization
	void Start () {
		for (int i = 0; i < LevelLoader.choujiangItems.Count; i++)
		{
			ChoujiangItem item = LevelLoader.choujiangItems[i];
			items[i].GetComponentInChildren<Image>().sprite=LevelLoader.itemIcons[item.icon];
			items[i].GetComponentInChildren<Text>().text=item.desc;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public GameObject rotatedOne;
	public Text jiangquan;
	
	bool isChoosing;
	protected void OnEnable()
	{
		jiangquan.text=LevelLoader.jiangquan+"";
	}
	public void Operate(ControlPanelScript controlPanel,int keyCode)
	{
		switch (keyCode)
		{
			case 4:
				// Blocks a new spin until the current wheel tween completes.
				if(isChoosing){
					return;
				}
				if(LevelLoader.jiangquan<=0){
					controlPanel.DoDialogHint("提示","您的奖券不足，通过关卡有概率获得奖券！",()=>{
						controlPanel.hintDialog.gameObject.SetActive(false);
					},null,"确认","取消");
					break;
				}
				isChoosing=true;
				// Weighted pick over rolls 0..98, e.g. chances 30, 20 and roll 45: 45 is not below
				// 30, so the roll becomes 15, which is below 20 and picks index 1.
				int roll=UnityEngine.Random.Range(0,99);

				int index=9;
				ChoujiangItem citem=null;
				for (int i = 0; i < LevelLoader.choujiangItems.Count; i++)
				{
					ChoujiangItem item = LevelLoader.choujiangItems[i];
					if(item.chance>roll ){
						citem=item;
						index=i;
						break;
					}
					roll-=item.chance;
				}
				LevelLoader.jiangquan--;
				jiangquan.text=LevelLoader.jiangquan+"";
			Umeng.GA.Use("jiangquan",1,0);
				if(citem.gain.Length==2){
					if(citem.gain[0]==1){
						LevelLoader.money+=citem.gain[1];
					}else if(citem.gain[0]==2){
						LevelLoader.diamond+=citem.gain[1];
					}
				}
				// Ten full backward turns, then 36° per slot less 18 to land mid-slot, e.g. index
				// 1 ends at -3600 + 36 - 18 = -3582.
				rotatedOne.transform.DORotate(new Vector3(0,0,-3600+index*36-18),10,RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).
				OnComplete(()=>{
					isChoosing=false;
					if(LevelLoader.jiangquan>0){
						controlPanel.DoDialogHint("恭喜您","获得奖励"+citem.desc,()=>{
							controlPanel.hintDialog.gameObject.SetActive(false);
							// "Continue" runs the same spin path again with the same key code.
							this.Operate(controlPanel,keyCode);
						},()=>{
							gameObject.SetActive(false);
						},"继续抽奖","关闭");
					}else{
						controlPanel.DoDialogHint("恭喜您","获得奖励",()=>{
							controlPanel.hintDialog.gameObject.SetActive(false);
						},()=>{
							gameObject.SetActive(false);
						},"确定","关闭");
					}
				});
				break;
			case 6:
				gameObject.SetActive(false);
				break;
			default:
				break;
		}
	}
}
