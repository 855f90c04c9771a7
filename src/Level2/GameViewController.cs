/*
 * Runs this level's hair-care scene: the opening story, zooms of the container and background, and
 * one handler per tool that changes the main armature's slots when a tool reaches its target. The
 * tools are chained. Finishing one hides it, activates the next one from allToolsDic, and often
 * shows a hand tip from that tool to headPosition. The order is hair mask, shower cap with a
 * countdown, shampoo, shower, dryer, scissors, comb, then bungee, and each step ends in
 * SetToolDone. Fields hold tools that earlier handlers captured, so the handlers depend on running
 * in this order, and OnAllToolsDone plays a closing animation before the finish story.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

namespace Level2
{
	public class GameViewController : BaseGameViewController
	{

		[Space]
		public LevelStartStory startStory;
		public LevelFinishStory finishStory;

		/// <summary>
		/// Hand tips aim at this point and particle bursts play here.
		/// </summary>
		Vector3 headPosition = new Vector3(0.2f, 2.3f, 0); //头部位置
		CollisionTriggerTool hairMaskTool; //头发面膜道具
		CollisionTriggerTool showerCapTool; //浴帽道具
		FoamTool shampooTool; //洗发水道具
		CollisionTriggerTool scissorTool; //修剪工具
		CollisionTriggerTool combTool; //梳子工具

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		void Awake ()
		{
			// Found by child name, so container needs a MainArmature child that holds a Bone2D
			// armature; every slot lookup below goes through this armature's slots/ children.
			mainArmature = container.Find ("MainArmature").GetComponentInChildren<Bone2D.Armature> ();
		}

		public void ShowStory (Action callBack)
		{
			startStory.StartStory ();
			// The end handler plays the armature's entrance and only then passes callBack on, so
			// the caller continues after both the story and the move-in finish.
			startStory.OnStoryEnd += delegate {
				ShowMainArmature (callBack);
			};
        }

		IEnumerator Start ()
		{
			// Waits for the end of the first frame before reading allToolsDic, which must then
			// hold a ShampooTool entry.
			yield return new WaitForEndOfFrame ();

			FoamTool shampooTool = allToolsDic ["ShampooTool"].GetComponent<FoamTool> ();
			// Adding foam finishes the first half of the shampoo step; OnAddFoamComplete then
			// swaps in the shower tool.
			shampooTool.onAddComplete.AddListener (() => {
				OnAddFoamComplete (shampooTool);
			});
		}

		public void StartGame ()
		{
			
		}


		protected override void PreLoadComplete ()
		{
			base.PreLoadComplete ();

		}

		//放大身体
		public void ZoomInBody ()
        {
			// Both tweens last 0.4 s with the same ease, so scale and offset arrive together.
			container.DOScale (1.5f, 0.4f).SetEase (Ease.OutQuart);
			container.DOLocalMove (new Vector3 (-0.31f, 2.64f, 0), 0.4f).SetEase (Ease.OutQuart);
		}

		/// <summary>
		/// 放大头部
		/// </summary>
		public void ZoomInHead (Action callback = null)
		{
			float duration = 2f;
			Ease ease = Ease.OutQuad;
			container.DOScale (1.3f, duration).SetEase (ease);
			// Only the container's move tween carries the callback; the background tweens share
			// the 2 s duration, so they finish at the same moment.
			container.DOLocalMove (new Vector3 (0.2f, -0.5f, 0), duration).SetEase (ease).OnComplete (() => {
				if (callback != null) {
					callback ();
				}
			});
			bg.DOScale (1.2f, duration).SetEase (ease);
			bg.DOLocalMove (new Vector3 (0.2f, 0.5f, 0), duration).SetEase (ease);
		}

		public void ZoomOut (Action callback = null)
		{
			float duration = 1.2f;
			Ease ease = Ease.OutQuad;
			// Returns container and background to scale 1 at the origin over 1.2 s, undoing either
			// zoom-in.
			container.DOScale (1f, duration).SetEase (ease);
			container.DOLocalMove (Vector3.zero, duration).SetEase (ease).OnComplete (() => {
				if (callback != null) {
					callback ();
				}
			});
			bg.DOScale (1f, duration).SetEase (ease);
			bg.DOLocalMove (Vector3.zero, duration).SetEase (ease);
		}

		void ShowMainArmature (Action callback)
		{
			// Once the move-in ends, the armature switches to standby and callback runs with no
			// null check, so a callback must be passed.
			mainArmature.PlayAnimation ("1movein", () => {
				mainArmature.PlayAnimation ("2standby");
				callback ();
			});
		}


		//给头发贴面膜
		public void OnTool1HairMaskHover (CollisionTriggerTool tool)
		{
			// Looked up on each hover call; when the erase completes, the cap appears, the mask
			// tool hides and a 3 s hand tip runs from the cap to the head.
			showerCapTool = allToolsDic ["ShowerCapTool"].GetComponent<CollisionTriggerTool> ();

			CommonToolLogicManager.Instance.HandleEraseSlot (tool, () => {
				showerCapTool.gameObject.SetActive (true);
				tool.gameObject.SetActive (false);
				LevelPageManager.Instance.uiController.ShowHandTip (showerCapTool.transform.position, headPosition, 3f);
			}, 0.005f, true);
		}

		public void OnTool1HairMaskClick (CollisionTriggerTool tool)
		{
			LevelPageManager.Instance.uiController.ShowSecondPopup<MakeHairMaskPopupController> ("MakeHairMaskPopup", tool.transform);
			tool.dragHideTip = LevelPageManager.Instance.uiController.handTip.gameObject;

			// Stored for OnMakeHairMaskDone, the shower cap handler and the countdown, so this
			// click must come before those.
			hairMaskTool = tool;
			AudioManager.Instance.PlaySoundEffect ("Vo/21");
		}

		public void OnMakeHairMaskDone ()
		{
			// Turns the mask from a click target into a draggable tool: the click check goes off,
			// its image becomes transparent and its Tool child is shown.
			hairMaskTool.GetComponent<UIToolCompleteCheck> ().clickTool = false;
			hairMaskTool.GetComponent<UnityEngine.UI.Image> ().color = Color.clear;
			hairMaskTool.transform.Find ("Tool").gameObject.SetActive (true);
			LevelPageManager.Instance.uiController.ShowHandTip (hairMaskTool.transform.position, headPosition, 3f);

			AudioManager.Instance.PlaySoundEffect ("Vo/26");
		}


		//给头发戴上浴帽
		public void OnTool1ShowerCapHover (CollisionTriggerTool tool)
		{
			Transform targetCollider = tool.currentCollider.transform;
			targetCollider.Find ("Arrow").gameObject.SetActive (false); //移除箭头

			// Taken from the collider's parents before the move, this slot becomes the cap slot
			// that OnWearShowerCap shows.
			Bone2D.Slot displaySlot = targetCollider.GetComponentInParent<Bone2D.Slot> ();

			CommonToolLogicManager.Instance.HandleMoveToTarget (tool, () => {
				tool.gameObject.SetActive (false);
				// The mask tool shows again but can't be dragged, because the countdown will mark
				// it done.
				hairMaskTool.gameObject.SetActive(true);
				hairMaskTool.SetDragEnable(false);
				OnWearShowerCap(displaySlot);
			}, 0.2f, Vector3.zero);
        }

		void OnWearShowerCap(Bone2D.Slot showerCapSlot)
        {
			showerCapSlot.displayIndex = 0;

			string[] sNames = new string[] { "hairwet", "hairfilm_1", "Acutbhair_1", "Acutbhair_2", "Acutbhair_3" };
			// Four of the five cleared slots return when the countdown ends; hairfilm_1 stays at
			// -1.
			string[] displaySlotNames = new string[] { "hairwet", "Acutbhair_1", "Acutbhair_2", "Acutbhair_3" };
			foreach (string name in sNames)
			{
				mainArmature.transform.Find("slots/" + name).GetComponent<Bone2D.Slot>().displayIndex = -1;
			}
			AudioManager.Instance.PlaySoundEffect("place");


			CountDownClock clock = CountDownClock.Show();
			clock.OnCountDown += (obj) =>
			{
				// When the clock fires, the cap is cleared and the wet and cut hair slots return
				// to display 0; SetToolDone for the mask waits 0.5 s, while the clock object is
				// destroyed at once.
				showerCapSlot.displayIndex = -1;
				//先把需要移除的部分先停留在目标位置
				for (int i = 0; i < displaySlotNames.Length; i++)
				{
					string name = displaySlotNames[i];
					mainArmature.transform.Find("slots/" + name).GetComponent<Bone2D.Slot>().displayIndex = 0;
				}

				LevelPageManager.Instance.PlayQuanpingsmallParticleAt(showerCapSlot.transform);
				StartCoroutine(DelayCallBack(0.5f, () => {
					SetToolDone(hairMaskTool.gameObject);
				}));
				Destroy(clock.gameObject);
			};
			clock.StartAnimation();
		}

		//洗头部分
		public void OnTool2ShampooHover (CollisionTriggerTool tool)
		{
			Transform targetCollider = tool.currentCollider.transform;
			// Only hides the arrow; the shampoo step moves on through onAddComplete, wired in
			// Start.
			targetCollider.Find ("Arrow").gameObject.SetActive (false); //移除箭头
		}

		/// <summary>
		/// 添加泡预可以之后，恢复到起始位置，然后调用此方法
		/// </summary>
		/// <param name="fTool">F tool.</param>
		void OnAddFoamComplete(FoamTool fTool)
		{
			// Kept for OnCleanFoamComplete, which shows this same tool again and marks it done.
			shampooTool = fTool;
			FoamCleanTool showerTool = allToolsDic ["ShowerTool"].GetComponent<FoamCleanTool> ();

			// The swap to the shower tool waits until the shampoo tool has tweened back to its
			// start; the shower's clean-complete event then leads to OnCleanFoamComplete.
			fTool.drager.BackPosition ();
			fTool.drager.OnTweenOverAction += (obj) => {
				fTool.gameObject.SetActive (false);
				showerTool.gameObject.SetActive (true);
				showerTool.onCleanComplete.AddListener (() => {
					OnCleanFoamComplete (showerTool);
				});
				showerTool.dragHideTip = LevelPageManager.Instance.uiController.handTip.gameObject;
				LevelPageManager.Instance.uiController.ShowHandTip (showerTool.transform.position, headPosition, 3f);
			};
		}
		//清除泡沫完成
		void OnCleanFoamComplete(FoamCleanTool fcTool)
		{
			fcTool.drager.BackPosition ();
			fcTool.drager.OnTweenOverAction += (obj) => {
				fcTool.gameObject.SetActive (false);
				// The shampoo tool, not the shower, is shown again and marked done.
				shampooTool.gameObject.SetActive (true);

				LevelPageManager.Instance.PlayQuanpingsmallParticleAt(headPosition);
				AudioManager.Instance.PlaySoundEffect("Vo/29", 1f, 1);
				SetToolDone(shampooTool.gameObject);
				string[] waterSlotNames = new string[] { "water_1", "water_2", "water_3" };
				foreach (string wName in waterSlotNames)
				{
					Bone2D.Slot waterSlot = mainArmature.transform.Find("slots/" + wName).GetComponent<Bone2D.Slot>();
					// Each water slot starts transparent at display 0 and fades to white over 0.5
					// s.
					waterSlot.color = Color.clear;
					waterSlot.displayIndex = 0;
					DOTween.To (() => waterSlot.color, c => waterSlot.color = c, Color.white, 0.5f);
				}
			};
		}

		//吹干部分
		public void OnTool3DryerHover (CollisionTriggerTool tool)
		{
			Transform targetCollider = tool.currentCollider.transform;
			// Captured during this hover call so the completion particle plays at that collider
			// position.
			Vector3 currentTargetPos = targetCollider.position;
			mainArmature.PlayAnimation ("3hairwet");

			CommonToolLogicManager.Instance.HandleEraseSlot (tool, () => {
				SetToolDone (tool.gameObject);
				LevelPageManager.Instance.PlayQuanpingsmallParticleAt (currentTargetPos);

				Bone2D.Slot wetSlot = mainArmature.transform.Find ("slots/hairwet").GetComponent<Bone2D.Slot> ();
				// On completion the wet slot is cleared and the three dry-hair slots are shown.
				wetSlot.displayIndex = -1;

				string[] drySlotNames = new string[]{ "_hairdry", "hairdry_1", "hairdry_2" };
				foreach (string dName in drySlotNames) {
					Bone2D.Slot drySlot = mainArmature.transform.Find ("slots/" + dName).GetComponent<Bone2D.Slot> ();
					drySlot.displayIndex = 0;
				}
			}, 0.01f, true);
		}

		public void OnTool4ScissorHover (CollisionTriggerTool tool)
		{
			// Kept for OnTieHairDone, which shows the scissors again and marks them done.
			scissorTool = tool;
			Transform targetCollider = tool.currentCollider.transform;
			Transform arrow = targetCollider.Find ("Arrow");
			if (arrow) {
				arrow.gameObject.SetActive (false); //移除箭头
			}
			Bone2D.Armature toolArmature = tool.GetComponentInChildren<Bone2D.Armature> ();
			// HandleTarget components are added on demand and hold per-object state. On the
			// collider, userBool gates the snip animation and userFloat holds cut progress. On the
			// tool, userBool records that the onToolEnd listener is already attached.
			HandleTarget handle = targetCollider.GetComponent<HandleTarget> ();

			if (handle == null) {
				handle = targetCollider.gameObject.AddComponent<HandleTarget> ();
			}
			HandleTarget toolData = tool.GetComponent<HandleTarget> ();
			if (toolData == null) {
				toolData = tool.gameObject.AddComponent<HandleTarget> ();
			}
			// Adds the listener once per tool, so ending a drag hides the progress bar without
			// stacking handlers.
			if (toolData.userBool == false) {
				tool.onToolEnd.AddListener (() => { //修剪工具将要关闭的时候触发
					Messenger.DispatchEvent ("event_hide_progress_indicator");
				});
				toolData.userBool = true;
			}

			Vector3 currentTargetPos = targetCollider.position;

			// Plays the snip animation and sound at most once per 0.2 s for each collider; the
			// flag clears when the tool returns to standby.
			if (handle.userBool == false) {
				handle.userBool = true; 
				toolArmature.animator.Play ("2move");
				StartCoroutine (DelayCallBack (0.2f, () => {
					toolArmature.animator.Play ("1standby");
					handle.userBool = false; 
				}));
				AudioManager.Instance.PlaySoundEffect ("clip");
			}

			// Progress grows by 0.02 per hover call with no cap; about fifty calls on one collider
			// pass the 0.98 threshold.
			handle.userFloat += 0.02f;
			float progressPercent = handle.userFloat;

			// The indicator id is the tool name plus the collider name, so each cut area has its
			// own bar.
			Messenger.DispatchEvent<string> ("event_show_progress_indicator", tool.name + targetCollider.name);
			Messenger.DispatchEvent<string, float> ("event_set_progress_indicator_progress", tool.name + targetCollider.name, progressPercent);

			// A finished piece clears its slot. In the removal callback the scissors stop
			// dragging, return to their start and, after that tween, give way to the comb with a
			// hand tip.
			if (progressPercent > 0.98f) {
				combTool = allToolsDic ["CombTool"].GetComponent<CollisionTriggerTool> ();
				Bone2D.Slot targetSlot = targetCollider.GetComponentInParent<Bone2D.Slot> ();
				targetSlot.displayIndex = -1;

				tool.RemoveTargetCollider (targetCollider.GetComponent<Collider2D> (), () => {
					tool.SetDragEnable (false);
					tool.drager.BackPosition ();
					tool.drager.OnTweenOverAction += (obj) => {
						combTool.gameObject.SetActive (true);
						combTool.dragHideTip = LevelPageManager.Instance.uiController.handTip.gameObject;
						LevelPageManager.Instance.uiController.ShowHandTip (combTool.transform.position, headPosition, 3f);
						tool.gameObject.SetActive (false);

						AudioManager.Instance.PlaySoundEffect ("Vo/31", 1f, 0);
					};


					// Uses the position captured earlier in this call.
					GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = currentTargetPos;
					GamePageManager.gamePageInstance.quanpingsmallParticle.Play ();

					AudioManager.Instance.PlaySoundEffect ("UI/shiny", 1f, 0);
				}, true);

			}
		}

		public void OnTool4CombHover (CollisionTriggerTool tool)
		{
			// Once the comb reaches its target, it opens the tie-hair popup and sends the comb
			// back after 0.5 s while the popup stays open.
			CommonToolLogicManager.Instance.HandleMoveToTarget (tool, () => {
				LevelPageManager.Instance.uiController.ShowSecondPopup<TieHairPopupController> ("TieHairPopup", tool.transform);
				AudioManager.Instance.PlaySoundEffect ("Vo/33", 1f, 1);
				StartCoroutine (DelayCallBack (0.5f, () => {
					tool.drager.BackPosition ();
				}));

			}, 0.3f, new Vector3 (0, 0.5f, 0));
		}

		void OnTieHairDone (TieHairPopupController controller)
		{
			// Applies the tied look: the two _Abhair slots go to display 0, and the dry hair and
			// first cut slot are cleared.
			mainArmature.PlayAnimation ("2standby", 0.2f);

			string[] showSlot = new string[]{ "_Abhair1", "_Abhair2" };

			for (int i = 0; i < showSlot.Length; i++) {
				string name = showSlot [i];
				Bone2D.Slot slot = mainArmature.transform.Find ("slots/" + name).GetComponent<Bone2D.Slot> ();
				slot.displayIndex = 0;
			}
			string[] hideSlot = new string[]{ "_hairdry", "Acutbhair_1" };

			for (int i = 0; i < hideSlot.Length; i++) {
				string name = hideSlot [i];
				Bone2D.Slot slot = mainArmature.transform.Find ("slots/" + name).GetComponent<Bone2D.Slot> ();
				slot.displayIndex = -1;
			}
				
			// The comb is swapped back for the scissors, and the scissors are marked done, so
			// scissorTool must already be set by a scissor hover.
			combTool.gameObject.SetActive(false);
			scissorTool.gameObject.SetActive(true);
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt(headPosition);

			SetToolDone(scissorTool.gameObject);
		}


		public void OnTool5BungeeHover (CollisionTriggerTool tool)
		{
			// Same pattern as the comb: reaching the target opens the bungee picker, and the tool
			// returns after 0.5 s.
			CommonToolLogicManager.Instance.HandleMoveToTarget (tool, () => {
				LevelPageManager.Instance.uiController.ShowSecondPopup<ChooseBungeePopupController> ("ChooseBungeePopup", tool.transform);
				AudioManager.Instance.PlaySoundEffect ("Vo/36",1f,2);
				StartCoroutine (DelayCallBack (0.5f, () => {
					tool.drager.BackPosition ();
				}));

			}, 0.3f, new Vector3 (0, 0.5f, 0));
		}

		void OnChooseBungeeDone (ChooseBungeePopupController controller)
		{
			LevelPageManager.Instance.PlayQuanpingsmallParticleAt (headPosition);
			// Marks done through the BungeeTool entry in allToolsDic rather than through a stored
			// field.
			SetToolDone(allToolsDic["BungeeTool"].gameObject);
		}

		protected override void OnAllToolsDone ()
		{
			// Runs as a coroutine so the closing animation gets 2 s before the finish story
			// starts.
			StartCoroutine (StartFinishStory());
		}

		IEnumerator StartFinishStory ()
		{
			LevelPageManager.Instance.uiController.HideFirstBar();
			//耶
			mainArmature.PlayAnimation("4finalhappy", () => {
				mainArmature.PlayAnimation("2standby", 0.2f);
			}, 0.2f);

			yield return new WaitForSeconds(2f);


			// The finish story is enabled and scaled to one only here, and OnGameDone is attached
			// to its end.
			finishStory.enabled = true;
			finishStory.transform.localScale = Vector3.one;
			finishStory.StartStory();
			finishStory.OnStoryEnd += OnGameDone;
		}

		protected override void OnGameDone ()
		{
			base.OnGameDone ();
		}
	}
}
