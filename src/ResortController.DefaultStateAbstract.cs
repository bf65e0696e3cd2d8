/*
 * Handles each frame's touch and mouse input in the resort scene, and decides which touch state
 * runs next. HandleTouchEvent passes input through a fixed chain of popups, talk playback and the
 * menu, and any of them can consume the touch. Input that gets through is split into press, hold
 * and release phases, which subclasses can override. Fields such as m_slide, m_startTouchPos, the
 * touched button and the current selection carry state from press to release. Each handler returns
 * either a next TouchEventState or null, and null means the current state stays active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ResortController : ResortControllerAbstruct,
	MenuViewListener
{
#region TouchEventState
	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
    /// タッチイベントのハンドル
    /// </summary>
    private abstract partial class DefaultTouchEventStateAbstract<T> : SimpleSingleton<T>, TouchEventState where T : class, new() {

        /// <summary>
        /// Returns null to keep the current state, or a state instance to switch to. The gates
        /// below run in priority order, and the first one that consumes the touch returns at once,
        /// so nothing after it sees that frame's input.
        /// </summary>
        public virtual TouchEventState HandleTouchEvent(ResortController resort) {
            m_isShowPopup = true;

            // 遅延を加算できるか流す
            int elapsedSec = (int)Util.UnixTimestamp - resort.m_LastCollectedAt;
            // Runs every frame, whether or not there was input. For example, if the last
            // collection was 100 seconds ago and QUEUING_SEC is 60, BeforeSpendCoin is called.
            if (resort.QUEUING_SEC < elapsedSec) {
                resort.BeforeSpendCoin();
            }

            // スカイ更新
            if ( resort.skyView ) {
                resort.skyView.HandleTouchEvent();
            }

            // Bonus money popup first, then the account suggestion, the upgrade popup, talk
            // playback, the two speedup popups and finally the menu. Each one that consumes the
            // touch returns null before the world is hit-tested.
            if (resort.IsOpenBonusMoneyPopup()) {
                resort.bonusMoneyPopup.HandleTouchEvent(resort);
                return null;
            }

            if (resort.m_loginAndNewsHelper.SuggestAccountPopupHandleTouchEvent()) {
                return null;
            }

            if (resort.IsOpenUpgradePopup()) {
                // The action is captured before the popup handles the touch, because the
                // CreatePartition check below needs the value from before this touch.
                UpgradePopup.SubmitAction prevAction = resort.upgradePopup.submitAction;

                // アップグレードのタッチを処理
                if (!resort.upgradePopup.HandleTouchEvent(resort)) {
                    // A false return means the popup has stopped taking touches. Depth of field is
                    // cleared, and the popup's submit action picks the follow-up state.
                    resort.DeactiveDoF(null);

                    if ( resort.upgradePopup.submitAction == UpgradePopup.SubmitAction.UpgradeUserBus) {
                        // 車をアップグレードした場合は車のタッチイベントにもっていく
                        CarView carView = resort.resortManager.carManager.GetCarView( resort.upgradePopup.targetId);
                        if ( carView != null) {
                            // After a bus upgrade, selection moves straight to that bus's state,
                            // but only if its view still exists.
                            return SimpleSingleton<SelectBusTouchEventState>.I.SetParams( resort, resort.upgradePopup.targetId, carView.gameObject, false, false);
                        }

                    } else if ( resort.upgradePopup.submitAction == UpgradePopup.SubmitAction.UpgradeUserPlaneFerry) {
                        // 飛行機、フェリーをアップグレードした場合は飛行機、フェリーのタッチイベントにもっていく
                        FerryView ferryView = resort.resortManager.ferryManager.GetFerryView( resort.upgradePopup.targetId);
                        if ( ferryView != null) {
                            return SimpleSingleton<SelectFerryTouchEventState>.I.SetParams( resort, ferryView.gameObject, resort.upgradePopup.targetId, false);
                        }

                    } else if( prevAction == UpgradePopup.SubmitAction.CreatePartition) {
                        // Restarts tutorial arrow tracking after a partition was created. The base
                        // class declares the hook, and DefaultTouchEventState resets its arrow
                        // timer here.
                        resetArrow();
                    }

                    return null;
                }
                // The popup is still handling touches, so the state stays put.
                return null;
            }

            // 会話プレイヤー更新
            if ( resort.IsPlayingTalkPlayer()) {
                resort.talkPlayer.HandleTouchEvent();
                return null;
            }
            if (resort.IsOpenCollectSpeedupPopup()) {
                resort.collectSpeedupPopup.HandleTouchEvent(resort);
                return null;
            }

            if (resort.IsOpenCollectSpeedupCustomPopup()) {
                resort.collectSpeedupCustomPopup.HandleTouchEvent(resort);
                return null;
            }

			// When the menu consumes the touch, the build menu is hidden. Otherwise ShowMenuBuild
			// is called with the string "false".
			if ( resort.menu.TouchHandleEvent( resort)) {
				resort.HideMenuBuild();
				return null;
			}
			resort.ShowMenuBuild( "false");

            // スキップボタンを隠す
            DisableShowPopup();

			// ボタンのタッチを禁止
			if ( m_buttonDisable) {
				// Skips the mouse phases and also the camera handling further down, so the camera
				// does not react while buttons are disabled.
				return null;
			}

            // Zero touches (plain mouse) and one touch both pass this check. Frames with several
            // fingers skip all phase handling and leave m_cameraMoveStopFlag as it was, so only
            // those frames can keep the camera stopped.
            TouchEventState ret = null;

            // スマートフォンのダブルタップを防止
            if (Input.touchCount <= 1) {
                // タッチ開始
                if (Input.GetMouseButtonDown(0)) {
                    // The phases are checked in order: press, then hold, then release. On a frame
                    // where several are true, the first non-null state wins.
                    ret = OnMouseButtonDown(resort);
                    if ( ret != null) {
                        return ret;
                    }
                }

                // 継続タッチ
                if (Input.GetMouseButton(0)) {
                    ret = OnMouseButton(resort);
                    if ( ret != null) {
                        return ret;
                    }
                }

                // 終了タッチ
                bool force = false;
                // A release that produced no new state, or an Escape key press, counts as a tap on
                // empty space.
                if (Input.GetMouseButtonUp(0)) {
                    ret = OnMouseButtonUp(resort);
                    if ( ret != null) {
                        return ret;
                    }
                    force = true;
                }
                if (Input.GetKeyDown( KeyCode.Escape)) {
                    force = true;
                }

                // ボタン以外の何もないところをクリックした場合
                if (force && !m_slide && Singleton<ButtonManager>.I.hitButton == null) {
                    // Deselects only when the gesture was not a slide and no button was hit, so
                    // dragging the view keeps the current selection.
                    UnsetSelect(resort);
                }

                // スカイフレア開始
                if ( resort.skyView) {
                    // Plays the flare on every single-touch frame that reaches this point, whether
                    // or not a button was pressed.
                    resort.skyView.PlayFlare();
                }

                // カメラ移動を許可する
                m_cameraMoveStopFlag = false;
            }

            // カメラ移動中であるか(フォーカスを当てている状態も含む)
            if (!m_cameraMoveStopFlag) {
                // カメラを操作するイベントを実行
                resort.fieldCamera.HandleEvent();
            }

            // カメラ移動中か
            if ( resort.fieldCamera.isMoving) {
                // モーションブラー更新
                resort.skyView.UpdateFlareInfo();
            }

            // Falls through to null, so the default path never changes state.
            return null;
        }


        /// <summary>
        /// Resets the gesture: clears the slide flag, records the start position that OnMouseButton
        /// measures against, and clears the previous touched target.
        /// </summary>
        protected virtual TouchEventState OnMouseButtonDown(ResortController resort) {
            m_slide = false;

            m_startTouchPos = Input.mousePosition;

            m_touchingButton = null;
            m_touchingBuildingView = null;

			// The three GUI cameras are tested in order (NGUI, UI, then 2D) and the check stops at
			// the first hit. A GUI hit only stops camera movement. The 3D raycast runs only when
			// no GUI element was hit, using the fixed layer mask shown.
			if ( Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dNGUI) ||
                 Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2dUI) ||
				 Singleton<ButtonManager>.I.Raycast(Input.mousePosition, resort.cam2d)) {
				m_cameraMoveStopFlag = true;
			} else if (Singleton<ButtonManager>.I.RaycastAll(Input.mousePosition, resort.cam3dRay, 38400) != null) {
				// GUI以外のレイヤを対象にレイキャスト
				Button button =	Singleton<ButtonManager>.I.hitButton;

				// ボタン名を分解
				string[] typeSplit = button.btnName.Split(new char[]{'_'});

				int pos;

				// The button name is split on underscores and the first token picks the case. For
				// example, "UserBuilding_5" gives pos 5, and "VisitorCoin_3_7" calls
				// sendVisitorAccept(3, 7, ...). int.Parse throws if a needed token is missing or
				// not numeric. Unknown prefixes fall through and return null.
				switch (typeSplit[0]) {
				case "IconCoin":
					// Coin icons cannot be collected until the end tutorial is recorded on the
					// server data.
					if ( !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
						// コインアイコンは回収しない
						return null;
					}
		
					UnsetSelect(resort);
					// Coin and trash presses clear the selection and hand over to their own
					// singleton states right away, on press rather than on release.
					return SimpleSingleton<CoinTouchEventState>.I;

                case "VisitorCoin":
                    resort.sendVisitorAccept(int.Parse(typeSplit[1]), int.Parse(typeSplit[2]), button.transform, true);
                    UnsetSelect( resort);
                    return null;

				case "BtnTrash":
					UnsetSelect(resort);
					return SimpleSingleton<TrashTouchEventState>.I;
		
				case "UserBuilding":
					m_touchingButton = button;
					// Position 0 is the head office, which is held separately from the position
					// lookup.
					pos = int.Parse(typeSplit[1]);
					if ( pos != 0) {
						m_touchingBuildingView = resort.GetUserBuildingViewByPos(pos);
					} else {
						// 本社は特別処理
						m_touchingBuildingView = resort.HeadOfficeBuilding;
					}
					// Building and decoration presses only remember the target and keep the state.
					// The selection itself is decided later, on release.
					return null;

				case "UserDecoration":
					m_touchingButton = button;
					pos = int.Parse(typeSplit[1]);
					m_touchingBuildingView = resort.GetUserDecorationViewByPos(pos);
					return null;
				}
			}

			return null;
		}


        /// <summary>
        /// Both points are converted to viewport coordinates, so the threshold does not depend on
        /// screen size. A move of 0.08 of the view width gives 0.0064, which is above 0.006 and
        /// counts as a slide. Once set, m_slide stays true until the next press.
        /// </summary>
        protected virtual TouchEventState OnMouseButton(ResortController resort) {
            Vector3 touch1 = resort.cam2d.ScreenToViewportPoint(Input.mousePosition);
			touch1.z = 0;
            Vector3 touch2 = resort.cam2d.ScreenToViewportPoint(m_startTouchPos);
			touch2.z = 0;
			
            if (!m_slide) {
                // スライドしているかどうか
                if ( (touch1 - touch2).sqrMagnitude > 0.006f) {
                    m_slide = true;
                }
            }

			return null;
		}
		
		/// <summary>
		/// The base release does nothing. Subclasses override it to dispatch on the released
		/// target.
		/// </summary>
		protected virtual TouchEventState OnMouseButtonUp(ResortController resort) {
			return null;
		}
		
#region TouchUp
		/// <summary>
		/// Clears every kind of selection: building info, the selected view's error text, head
		/// office buttons, head office and category office selection, and the partition. Returns
		/// this, so a caller can return it as the current state.
		/// </summary>
		public virtual TouchEventState UnsetSelect(ResortController resort) {
			// ユーザ建物情報ポップアップの属性を消去
			resort.UserBuildingInfoDeactive();

			// すでに選択状態になっているものを外す
			if ( m_selectBuildingViewAbstract != null) {
				m_selectBuildingViewAbstract.SetErrorText(string.Empty);
				m_selectBuildingViewAbstract = null;
			}

			// 本社のボタンを非アクティブにする
			resort.HeadOfficeButtonsDeactive();

            // 本社の選択を解除する
            m_selectHeadOffice = null;
            m_selectCategoryOffice = null;

            // 選択されているパーテーションを解除する
            resort.DeactiveSelectedPartition();
            return this;
		}

        /// <summary>
        /// Keeps the head office object selected and shows its three buttons: builder extension,
        /// info and casino.
        /// </summary>
        public TouchEventState SetSelectHeadOfficeView(ResortController resort, GameObject target) {
            m_selectHeadOffice = target;

            List<HeadOfficeButton> buttons = new List<HeadOfficeButton>();
			buttons.Add( HeadOfficeButton.BuilderExtension);
			buttons.Add( HeadOfficeButton.Info);
			buttons.Add( HeadOfficeButton.Casino);
			resort.ActiveHeadOfficeButton( target, buttons.ToArray());

            return this;
        }

        public TouchEventState SetSelectCategoryOfficeView(ResortController resort, CategoryOfficeView target) {
            m_selectCategoryOffice = target;
            // Stores the category office and moves to the category office info popup state.
            return SimpleSingleton<CategoryOfficeInfoPopupTouchEventState>.I;
        }
		// ユーザ建物ボタンを選択中にユーザ建物ボタンをタッチした場合
		protected virtual TouchEventState OnMouseButtonUpUserBuilding(ResortController resort, string[] values) {
			// While a building move is being sent, building taps are ignored completely, with no
			// animation and no deselection.
			if ( resort.m_sendingBuildingMove) {
				return null;
			}
			
			// 押したボタンに対応するユーザ建物を選択する
			int pos = int.Parse(values[ 1]);
			// Position 0 resolves to the head office, as on press.
			UserBuildingView userBuildingView =  (pos != 0)? resort.GetUserBuildingViewByPos(pos) : resort.HeadOfficeBuilding;

			// 本社ではない場合
			if ( userBuildingView != null && userBuildingView != resort.HeadOfficeBuilding) {
				// ユーザ建物編集画面中に本社へビルを設置するため、HeadOfficeではなくResortControllerでユーザ建物を持つように変更
				resort.selectUserBuilding = userBuildingView.userBuilding;
			}

			// ユーザ建物のタッチアニメ開始
			if ( userBuildingView != null) {
				userBuildingView.PlayTouchAnimation();
			}

			// メニューを畳む
			resort.menu.MenuClose();

			// 情報表示を閉じる
			UnsetSelect(resort);

			// The menu closes and the selection clears even when no view was found. Only then does
			// the method stop.
			if ( userBuildingView == null) {
				return null;
			}

			UserBuilding userBuilding = userBuildingView.userBuilding;

			// 現在送信中でないか
			if (resort.m_sendingUserBuildingIds.Contains(userBuilding.id)) {
				// Ignores taps on a building that already has a request in flight, so the same
				// request is not sent twice.
				return null;
			}

			// For buildings under construction, this checks resort.selectUserBuilding, which was
			// set above only for non-head-office views. A completed one gets the open request, and
			// nothing else happens.
			switch (userBuilding.state) {
			case UserBuilding.State.Building:
			case UserBuilding.State.Upgrading:
			case UserBuilding.State.ReBuilding:

				// 完成している場合は完了通知を投げる
				if ( resort.selectUserBuilding != null && resort.selectUserBuilding.IsCompleted()) {
					resort.SendOpenUserBuilding(userBuilding.id);
					return null;
				}

				break;

			case UserBuilding.State.Open:
				// 収益アイコンをタッチした場合は送信処理を行う
				if ( userBuildingView.iconKind == UserBuildingView.IconKind.Coin) {
					// Collecting an Open building's coin is blocked until the end tutorial is
					// done, the same as on press.
					if ( !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
						// コインアイコンは回収しない
						return null;
					}
					// Collection uses the current Unix time. After sending, no focus or selection
					// follows.
					resort.SendCollectUserBuilding(userBuilding, Util.UnixTimestamp, false);
					return null;
				}
				break;
			}
			
			// 本社の場合はオープン演出を表示する
			if ( userBuildingView == resort.HeadOfficeBuilding) {
                // The head office does not get focus or selection. It plays the open effect for
                // the Building state and activates its view.
                resort.ShowOpenEffectSub( UserBuilding.State.Building, userBuildingView, 0 );
				resort.headOfficeView.gameObject.SetActive( true);
				return null;
			}

			// カメラフォーカスを当てる
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId())) {
				// Before the end tutorial, a tap only animates and deselects. There is no camera
				// focus and no selection.
				return null;
			}
			resort.fieldCamera.FocusResortPosition( userBuildingView.transform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low, false, 2f);

			// ユーザ建物を選択する
			SetSelectUserBuildingView( resort, userBuildingView);

			return null;
		}


		// 設置物をタッチした場合の処理
		protected virtual TouchEventState OnMouseButtonUpUserDecoration(ResortController resort, string[] values) {
			// 押したボタンに対応するユーザ建物を選択する
			int pos = int.Parse(values[ 1]);
			UserDecorationView userDecorationView = resort.GetUserDecorationViewByPos(pos);

			// アニメ開始
			if ( userDecorationView != null) {
				// The animation plays before the deselect. A missing view returns right after the
				// menu closes.
				userDecorationView.PlayTouchAnimation();
			}

			// メニューを畳む
			resort.menu.MenuClose();

			// 情報表示を閉じる
			UnsetSelect(resort);

			if ( userDecorationView == null) {
				return null;
			}

			// ユーザ建物のビューの位置にフォーカスを当てる
			Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(userDecorationView.userDecoration.decorationId);

			// スカイに配置するか
			bool isSky = false;
			// Any Sky entry in the decoration's position types switches the focus point from Low
			// to Sky.
			foreach (Decoration.PosType type in decoration.posTypes) {
				if (type == Decoration.PosType.Sky) {
					isSky = true;
					break;
				}
			}

			if (!isSky) {
				resort.fieldCamera.FocusResortPosition( userDecorationView.transform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Low, false, 2f);
			} else {
				resort.fieldCamera.FocusResortPosition( userDecorationView.transform.position, 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.Sky, false, 2f);
			}

			resort.selectUserDecoration = userDecorationView.userDecoration;

			// ユーザ建物を選択する
			SetSelectUserDecorationView( resort, userDecorationView);
			return null;
		}


		// カジノ責任者をタッチした場合の処理
		protected virtual TouchEventState OnMouseButtonUpCasino(ResortController resort, string[] values) {
			// Leaves the resort and switches to the online casino controller.
			Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, null, null, 0.6f);
			return null;
		}

		// 建設完了アイコンをタッチした場合の処理
		protected virtual TouchEventState OnMouseButtonIconCompletedBuilding(ResortController resort, string[] values) {
			// The building is looked up on the server data by position. Position 0 leaves
			// selectUserBuilding unchanged and goes to the head office branch.
			int pos = int.Parse(values[ 1]);
			if ( pos != 0) {
				resort.selectUserBuilding = Singleton<ServerDataManager>.I.GetUserBuildingByPos(pos);
			}

			// メニューを畳む
			resort.menu.MenuClose();

			if ( pos != 0) {
				switch (resort.selectUserBuilding.state) {
				case UserBuilding.State.Building:
				case UserBuilding.State.Upgrading:
				case UserBuilding.State.ReBuilding:

					// 完成している場合は完了通知を投げる
					if ( resort.selectUserBuilding.IsCompleted()) {
						// Only completed builds send the open request. Unfinished ones just close
						// the menu.
						resort.SendOpenUserBuilding(resort.selectUserBuilding.id);
					}

					break;
				}
			} else {
				if ( resort.HeadOfficeBuilding != null) {
                    resort.ShowOpenEffectSub( UserBuilding.State.Building, resort.HeadOfficeBuilding, 0);
					resort.headOfficeView.gameObject.SetActive( true);
				}
			}

			return null;
		}

		protected virtual TouchEventState OnMouseButtonUpBuilding(ResortController resort, string[] values) {
			// While a move is being sent, the building list does not open.
			if ( resort.m_sendingBuildingMove) {
				return null;
			}
			UnsetSelect(resort);
			resort.OpenBuildingListView(BuildingListView.TabInfo.None);
			return null;
		}
		
		// ユーザ建物情報ボタンを選択中にユーザ建物情報ボタンをタッチした場合
		protected virtual TouchEventState OnMouseButtonUpUserBuildingInfo(ResortController resort, string[] values) {
			// Needs a current selection, made by an earlier SetSelect call.
			if ( m_selectBuildingViewAbstract == null) {
				return null;
			}
			
			// カメラフォーカスを当てる
			resort.fieldCamera.FocusResortPosition( m_selectBuildingViewAbstract.transform.position, 0.3f, 0.4f, () => {

				// ユーザ建物を取得する
				UserBuildingView userBuildingView = resort.GetUserBuildingViewByPos(resort.selectUserBuilding.pos);

				userBuildingView.HiddenWarningIcon();
				userBuildingView.ResetSelectEffect();
			
				// DoFを有効にする
				resort.ActiveDoF(new ResortManager.DoFConfig(true, false, null), null);

				// アバタースキルがある店舗かをチェック
				Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(resort.selectUserBuilding.building.maxLevelAvatarId);
				if (avatar.hasCasinoSkill) {
					resort.userSkillBuildingInfoPopup.SetUserBuilding(resort.selectUserBuilding);
					resort.userSkillBuildingInfoPopup.Open();
				} else {
					resort.userBuildingInfoPopup.SetUserBuilding(resort.selectUserBuilding);
					resort.userBuildingInfoPopup.Open();
				}
			}, ResortFieldCamera.FocusPoint.Low, false, 2f);

			// 左下のメニューを閉じる
			resort.menu.MenuClose();

			// 選択を解除する
			UnsetSelect(resort);

			// The caller switches to the info popup state, while the focus callback opens the
			// popup itself.
			return SimpleSingleton<UserBuildingInfoPopupTouchEventState>.I;
		}


		// ユーザ建物情報ボタンを選択中にユーザ建物情報ボタンをタッチした場合
		protected virtual TouchEventState OnMouseButtonUpUserDecorationInfo(ResortController resort, string[] values) {
			if ( m_selectBuildingViewAbstract == null) {
				return null;
			}

			// The view is copied into a local before UnsetSelect clears
			// m_selectBuildingViewAbstract. The callback below uses that copy.
			UserDecorationView userDecorationView = m_selectBuildingViewAbstract.userDecorationView;

			// スカイに配置するか
			ResortFieldCamera.FocusPoint focusPoint = ResortFieldCamera.FocusPoint.Low;
			foreach (Decoration.PosType type in userDecorationView.decoration.posTypes) {
				if (type == Decoration.PosType.Sky) {
					focusPoint = ResortFieldCamera.FocusPoint.Sky;
					break;
				}
			}

			// カメラフォーカスを当てる
			resort.fieldCamera.FocusResortPosition( userDecorationView.transform.position, 0.3f, 0.4f, () => {
				// 詳細情報のビューを表示
				resort.userDecorationInfoPopup.Show(userDecorationView.decoration.id);

				// DoFを有効にする
				resort.ActiveDoF(new ResortManager.DoFConfig(true, false, userDecorationView), null);

				// ポップアップを表示する
				resort.userDecorationInfoPopup.Open();

			}, focusPoint, false, 2f);

			// 左下のメニューを閉じる
			resort.menu.MenuClose();

			// 選択を解除する
			UnsetSelect(resort);

			return SimpleSingleton<UserDecorationInfoPopupTouchEventState>.I;
		}


		/// <summary>
		/// The base does nothing and returns null, so building selection takes effect only in
		/// overriding states.
		/// </summary>
		public virtual TouchEventState SetSelectUserBuildingView( ResortController resort, UserBuildingView view) {
            return null;
		}
		
		/// <summary>
		/// Stores the decoration as the current selection. Move and Put are always offered, and
		/// Info only when the helper allows it for this decoration.
		/// </summary>
		public virtual TouchEventState SetSelectUserDecorationView( ResortController resort, UserDecorationView view) {
			// 選択中にする設置物を設定
			m_selectBuildingViewAbstract = view;
			
			// ユーザ建物ボタンを表示する
			List<UserBuildingButton> list = new List<UserBuildingButton>();
			list.Add(UserBuildingButton.Move);
			list.Add(UserBuildingButton.Put);

			if (InfoButtonUtil.IsDecorationInfoButtonActive(view.decoration)) {
				list.Add(UserBuildingButton.Info);
			}

			resort.ActiveButtonAndCursor( view, list.ToArray(), 0);
			
			// ユーザ建物情報ポップアップを表示
			resort.ActiveBuildingInfoView( view);
			return null;
		}


		// パーテーションをタッチした場合の処理
		protected virtual TouchEventState OnMouseButtonUpPartition(ResortController resort, string[] values) {
			// 汎用OKの音を流す
			Singleton<SoundManager>.I.PlaySound( (int)SoundId.OK);

			// アバター登録チュートリアルを終了しているかどうか
			if ( !Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetActuallyEndTutorialId())) {
				// パーテーション拡張を無効にする
				return null;
			}

			// パーテーション購入を行っていない場合はキャンセルする
			if ( !Singleton<ServerDataManager>.I.ExistUserTutorial( 31)) {
				// まずは店舗作成の説明があるので、会話を再生しておく
				string textTuto    = Util.GetCharaTalkString(Util.GetCharaTalkList().list[97].textId);
				// Before tutorial 31 is recorded, a partition tap only plays the fixed secretary
				// line and opens nothing.
				TalkChara[] talkCharaTutoList = { new TalkChara(1, 3010101) };
				TalkAction[] talkActionTutoList = {
					new TalkActionSecretaryFukidashi(1, SecretaryCharaView.AnimationKind.Stand3, textTuto, false)
				};
				resort.talkPlayer.Play(talkCharaTutoList, talkActionTutoList, false, false);
				return null;
			}

			// 1個めのパーテイションが開放されていない場合、他のパーテイションはタッチ無効
			int pos = int.Parse(values[ 1]);
			// Until partition 2 is open, only partition 2 responds. For example, tapping pos 3
			// while partition 2 is Close or Upgrading does nothing.
			if( pos != 2 &&
				Singleton<CasinoApp>.I.GetPartition( 2).state != Partition.State.Open)
			{
				return null;
			}
			
			// 送信中でないか
			if (resort.m_sendingPartitionIds.Contains(pos)) {
				// Ignores partitions that already have a request in flight.
				return null;
			}

			// 矢印を消す
			Singleton<TutorialManager>.I.SetArrow3d( false, null, 0, 0, 0, 0);
			
			// 汎用コールバック処理
			UnsetSelect(resort);

			// 選択中にする設置物を設定
			resort.ActiveSelectedPartition(pos);

			// ユーザ建物のビューの位置にフォーカスを当てる
			UserPartitionView userPartitionView = resort.resortBgView.GetUserPartitionView(pos);

			Partition partition = Singleton<CasinoApp>.I.GetPartition(pos);

			// Close shows the Wide button and then breaks to open the upgrade popup below.
			// Upgrading and Open return from inside the switch.
			switch (partition.state) {
			case Partition.State.Close:
				resort.userBuildingButtonsView.Active( resort.resortManager.resortBgView.GetPartitionPos(pos), new UserBuildingButton[]{ UserBuildingButton.Wide}, 0);
					break;
				
			case Partition.State.Upgrading:
				if (partition.IsCompleted()) {
					// 完成させる
					if ( resort.SendOpenPartition(pos)) {
						// While the open request is sent, touches are disabled. If the request is
						// refused, the state stays as it was.
						return SimpleSingleton<DisableTouchEventState>.I;
					} 
					return null;
				}

				// The speedup price is converted from the remaining seconds, and the view is
				// initialised before the button appears.
				int necessaryGold = GoldUtil.ExchangeFromSecondToGold( partition.remainingTime);
				userPartitionView.SetCamera( resort.cam3dRay, resort.cam2dNGUI);
				userPartitionView.Init( partition, resort.resortManager.resortBgView.GetPartitionPos(pos), resort);

				// スピードアップボタン表示
				resort.userBuildingButtonsView.Active( resort.resortManager.resortBgView.GetPartitionPos(pos), new UserBuildingButton[]{ UserBuildingButton.Speedup}, necessaryGold);
				return SimpleSingleton<PartitionTouchEventState>.I.SetInitParam( pos);
			
			case Partition.State.Open:
				// 完成
				if ( resort.SendOpenPartition(pos)) {
					return SimpleSingleton<DisableTouchEventState>.I;
				}
				return null;
			}
			
			// ユーザパーテーションのポップアップを開く
			resort.userBuildingButtonsView.Deactive();
			resort.upgradePopup.Open( partition);

			// 矢印を消す
			Singleton<TutorialManager>.I.SetArrow3d( false, null, 0, 0, 0, 0);
			
			// Reached only from the Close case, and possibly from a state not listed. Returns the
			// default state singleton, with the upgrade popup open.
			return SimpleSingleton<ResortController.DefaultTouchEventState>.I;
		}


		// 時計パーテーションをタッチした場合の処理
		protected virtual TouchEventState OnMouseButtonUpClockPartition(ResortController resort, string[] values) {
			// 汎用OKの音を流す
			Singleton<SoundManager>.I.PlaySound( (int)SoundId.OK);

			// 送信中でないか
			int pos = int.Parse(values[ 1]);
			// Same as the partition handler, but with no tutorial gate and no partition 2 gate.
			if ( resort.m_sendingPartitionIds.Contains(pos)) {
				return null;
			}

			// 選択を解除する
			UnsetSelect(resort);

			// 選択中にする設置物を設定
			resort.ActiveSelectedPartition(pos);

			// ユーザ建物のビューの位置にフォーカスを当てる
			UserPartitionView userPartitionView = resort.resortBgView.GetUserPartitionView(pos);

			Partition partition = Singleton<CasinoApp>.I.GetPartition(pos);

			switch (partition.state) {
			case Partition.State.Close:
				resort.userBuildingButtonsView.Active( resort.resortManager.resortBgView.GetPartitionPos( pos), new UserBuildingButton[]{ UserBuildingButton.Wide}, 0);
				// Unlike a normal partition, Close does not open an upgrade popup. It falls
				// through to the partition state.
				break;
				
			case Partition.State.Upgrading:
				if (partition.IsCompleted()) {
					// 完成させる
					if ( resort.SendOpenPartition(pos)) {
						return SimpleSingleton<DisableTouchEventState>.I;
					} 
					return null;
				}
				
				int necessaryGold = GoldUtil.ExchangeFromSecondToGold( partition.remainingTime);
				userPartitionView.SetCamera( resort.cam3dRay, resort.cam2dNGUI);
				userPartitionView.Init( partition, resort.resortManager.resortBgView.GetPartitionPos(pos), resort);

				// スピードアップボタン表示
				resort.userBuildingButtonsView.Active( resort.resortManager.resortBgView.GetPartitionPos( pos), new UserBuildingButton[]{ UserBuildingButton.Speedup}, necessaryGold);
				// An unfinished clock partition also continues to the partition state, with the
				// speedup button showing.
				break;
			
			case Partition.State.Open:
				// 完成
				if ( resort.SendOpenPartition(pos)) {
					return SimpleSingleton<DisableTouchEventState>.I;
				}
				return null;
			}
			
			// Close and unfinished Upgrading end here, keeping pos for the partition state.
			return SimpleSingleton<PartitionTouchEventState>.I.SetInitParam( pos);
		}
#endregion
    }

    private partial class DefaultTouchEventState : DefaultTouchEventStateAbstract<DefaultTouchEventState> {
        private	Vector3			m_charaStartPos;
		/// <summary>
		/// Tutorial arrow state. ResortArrow returns the new flag and updates m_time by reference
		/// on each LateUpdate.
		/// </summary>
		protected bool			m_bArrow3dFirst	= false;
		protected float			m_time			= 0.0f;

        public override TouchEventState Init(ResortController resort) {
			base.Init(resort);
            // Resets the resort's default-state data and the arrow timer, so each entry into this
            // state starts the arrow over.
            resort.InitDefaultTouchEventState();
			m_bArrow3dFirst = false;
			m_time = 0.0f;
			return this;
		}

        public override void LateUpdate(ResortController resort) {
            base.LateUpdate(resort);

            // The arrow is not advanced while the upgrade popup is open. Its timer picks up again
            // when the popup closes.
            if (!resort.IsOpenUpgradePopup()) {
                m_bArrow3dFirst = Singleton<TutorialManager>.I.ResortArrow(m_bArrow3dFirst, ref m_time, resort);
            }
        }

        protected override void resetArrow() {
			m_bArrow3dFirst = false;
			m_time = 0.0f;
		}

		/// <summary>
		/// Uses the base press handling with nothing added.
		/// </summary>
		protected override TouchEventState OnMouseButtonDown(ResortController resort) {
			TouchEventState tets = base.OnMouseButtonDown(resort);
			if (tets != null) {
				return tets;
			}
			return null;
		}

		/// <summary>
		/// Uses the base slide detection with nothing added.
		/// </summary>
		protected override TouchEventState OnMouseButton(ResortController resort) {
			TouchEventState tets = base.OnMouseButton(resort);
			if (tets != null) {
				return tets;
			}
			
			return null;
		}
	}
#endregion
}
