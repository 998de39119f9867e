using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Collections;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

namespace frame8.ScrollRectItemsAdapter.MainExample
{
	/// <summary>
	/// Main MonoBehaviour that works with adapter to create a list of pack menues
	/// </summary>
	public class PacksControllerUI : MonoBehaviour
	{
		//Helper that stores data and properties of the View
		[SerializeField]
		private MyParams _ScrollRectAdapterParams;

		//Our adapter
		private MyScrollRectItemsAdapter _ScrollRectItemsAdapter;

		//Serves as data storage for the adapter
		private List<SampleObjectModel> _Data;

		MY_PACKS my_packs;

		/// <summary>
		/// Model of each of the items in the data `List`
		/// </summary>
		public class SampleObjectModel
		{
			public CLASS_PACKS packInfo;

			public SampleObjectModel(CLASS_PACKS info)
			{
				packInfo = info;
			}
		}

		/// <inheritdoc/>
		public BaseParams Params { get { return _ScrollRectAdapterParams; } }
		public MyScrollRectItemsAdapter Adapter { get { return _ScrollRectItemsAdapter; } }
		public List<SampleObjectModel> Data { get { return _Data; } }


		IEnumerator Start()
		{
			// waiting a few frames to create the Adapter, because there could be more than one components in this GameObject 
			// that use the inspector-set params in their own Start method
			yield return null;
			yield return null;
			yield return null;

			_Data = new List<SampleObjectModel> { };
			_ScrollRectItemsAdapter = new MyScrollRectItemsAdapter(_Data, _ScrollRectAdapterParams);

			UpdateItems();

			// One more frame passes between filling the list and repositioning the screen.
			yield return null;

			GameControlScript.instance.CalculateCurrentPositions();
			// current_pack is compared with the 1-based pack seq values; subtracting one turns it
			// into a zero-based list position, e.g. pack 3 gives 2.
			GameControlScript.instance.RepositionPackScreen(GameControlScript.instance.current_pack - 1);

			// Skipped while dialogs[8] is active in the hierarchy.
			if (GameControlScript.instance.is_pack_completed && !GameControlScript.instance.dialogs[8].gameObject.activeInHierarchy)
			{
				GameControlScript.instance.CreateCertificate(-1);
			}
		}

		private void OnEnable()
		{
			// Initially, (non-editor) OnEnable is called before Start, where we create the data and feed the adapter.
			// The adapter must be refreshed explicitly each time the gameObject is enabled except the very first
			// time before Start is called, and that's why the null checking

			if (_Data != null)
			{
				// The same refresh as at the end of Start, but without the frame waits, since the
				// adapter already exists here.
				UpdateItems();

				GameControlScript.instance.CalculateCurrentPositions();
				GameControlScript.instance.RepositionPackScreen(GameControlScript.instance.current_pack - 1);

				if (GameControlScript.instance.is_pack_completed && !GameControlScript.instance.dialogs[8].gameObject.activeInHierarchy)
				{
					GameControlScript.instance.CreateCertificate(-1);
				}
			}
		}

		void OnDestroy()
		{
			if (_ScrollRectItemsAdapter != null)
				_ScrollRectItemsAdapter.Dispose();
		}

		void UpdateItems()
		{
			// Reloaded on every refresh. A missing asset, or one of another type, leaves my_packs
			// null.
			my_packs = Resources.Load("MY_PACKS") as MY_PACKS;

			// The adapter was built with this same list instance, so it must be cleared and
			// refilled, never replaced.
			_Data.Clear();  // keeping the original List reference
			int newItemsCount = my_packs.packs.Count;
			_Data.Capacity = newItemsCount;

			for (int i = 0; i < newItemsCount; i++)
			{
				_Data.Add(new SampleObjectModel(my_packs.packs[i]));
			}
			// Runs only after _Data is filled: it recomputes the sizes, and each binding reads
			// _Data by index.
			_ScrollRectItemsAdapter.ChangeItemCountTo(newItemsCount);
		}

		[System.Serializable]
		public class MyParams : BaseParams
		{
			public RectTransform itemPrefab;    // will assign vert adapter prefab here from editor
		}

		/// <summary>
		/// Holds the views of one pack item in the list.
		/// </summary>
		public sealed class MyItemViewsHolder : BaseItemViewsHolder
		{
			public TMP_Text TextSchoolType, TextPackName;
			public Transform ImageCertificate;
			public Transform subPack_1, subPack_2, subPack_3, subPack_4, subPack_5;

			public override void CollectViews()
			{
				base.CollectViews();

				// Depends on the prefab's child order: child 0 holds school type, name and
				// certificate; child 1 holds the five section rows.
				TextSchoolType = root.GetChild(0).GetChild(0).GetComponent<TMP_Text>();
				TextPackName = root.GetChild(0).GetChild(1).GetComponent<TMP_Text>();
				ImageCertificate = root.GetChild(0).GetChild(2);
				subPack_1 = root.GetChild(1).GetChild(0);       // the row that will hold inner boxes
				subPack_2 = root.GetChild(1).GetChild(1);       // the row that will hold inner boxes
				subPack_3 = root.GetChild(1).GetChild(2);       // the row that will hold inner boxes
				subPack_4 = root.GetChild(1).GetChild(3);       // the row that will hold inner boxes
				subPack_5 = root.GetChild(1).GetChild(4);       // the row that will hold inner boxes
			}
		}

		/// <summary>
		/// Adapter that creates the views holders of the packs and fills them with the data of each pack.
		/// </summary>
		public sealed class MyScrollRectItemsAdapter : ScrollRectItemsAdapter8<MyParams, MyItemViewsHolder>
		{
			bool _RandomizeSizes;
			float _PrefabSize;               // the height or the width, depending scroll direction
			float[] _ItemsSizessToUse;       // the items sizes to use, computed from the number of sections of each pack
			List<SampleObjectModel> _Data;

			/// <param name="parms">This class holds params that are safe (human errors-wise) to be defined/changed from the inspector,
			/// which get applied in the adapter in its constructor</param>
			public MyScrollRectItemsAdapter(List<SampleObjectModel> data, MyParams parms)
			{
				// Shares the list owned by PacksControllerUI; it is refilled there, not here.
				this._Data = data;
				// the height or the width of the prefab, depending scroll direction
				if (parms.scrollRect.horizontal)
					_PrefabSize = parms.itemPrefab.rect.width;
				else
					_PrefabSize = parms.itemPrefab.rect.height;


				// always call this before you refresh the content, to initialize or update any specific data.
				InitSizes(_RandomizeSizes);

				// calling this initializes internal data and prepares the adapter to handle item count changes
				Init(parms);
			}

			/// <summary>
			/// Computes the size of each item from the number of sections of its pack.</summary>
			/// <param name="randomize">Unused</param>
			void InitSizes(bool randomize)
			{
				MY_PACKS my_packs = Resources.Load("MY_PACKS") as MY_PACKS;

				int itemsCount = my_packs.packs.Count;

				// reusing (not reallocating) if same size to reduce GC pressure
				if (_ItemsSizessToUse == null || itemsCount != _ItemsSizessToUse.Length)
					_ItemsSizessToUse = new float[itemsCount];

				int i = 0;

				foreach (CLASS_PACKS data in my_packs.packs)
				{
					// 135 per section plus 400 fixed, e.g. 3 sections give 3 * 135 + 400 = 805.
					_ItemsSizessToUse[i] = data.sections.Count * 135 + 400;
					i++;
				}
			}

			// Changing items count will result in this being called with a new size
			public override void ChangeItemCountTo(int itemsCount)
			{
				// Sizes come from the asset, not from itemsCount, so both counts must agree or
				// GetItemHeight indexes past the end.
				InitSizes(_RandomizeSizes);
				base.ChangeItemCountTo(itemsCount);
			}

			protected override float GetItemHeight(int index)
			{
				return _ItemsSizessToUse[index];
			}

			protected override float GetItemWidth(int index)
			{
				// The same sizes serve both scroll directions.
				return _ItemsSizessToUse[index];

			}

			/// <summary>
			/// Create views holders and do one-time initializations on them. 
			/// </summary>
			/// <param name="itemIndex"></param>
			/// <returns></returns>
			protected override MyItemViewsHolder CreateViewsHolder(int itemIndex)
			{
				var instance = new MyItemViewsHolder();
				instance.Init(_Params.itemPrefab, itemIndex, true, true);

				return instance;
			}

			//Called from adapter automatically when it is the right time to set a new item into the views holder
			protected override void UpdateViewsHolder(MyItemViewsHolder newOrRecycled)
			{
				// Runs on every binding, before current_pack and current_section are read below.
				GameControlScript.instance.CalculateCurrentPositions();

				SampleObjectModel dataModel = _Data[newOrRecycled.itemIndex];

				newOrRecycled.TextPackName.text = dataModel.packInfo.name;

				newOrRecycled.ImageCertificate.gameObject.SetActive(false);
				// A recycled holder may still carry the previous pack's certificate state and
				// listener, so both are reset first.
				newOrRecycled.ImageCertificate.GetComponent<Button>().onClick.RemoveAllListeners();

				// Only packs whose seq is below current_pack get a certificate button.
				if (GameControlScript.instance.current_pack > dataModel.packInfo.seq)
				{
					newOrRecycled.ImageCertificate.gameObject.SetActive(true);
					newOrRecycled.ImageCertificate.GetComponent<Button>().onClick.AddListener(() =>
					{
						GameControlScript.instance.CreateCertificate(dataModel.packInfo.seq);
					});
				}

				// Bands by seq: 1 pre-school, 2–7 primary, 8–9 junior high, 10–13 high school, 14
				// and up university.
				if (dataModel.packInfo.seq == 1)
				{
					newOrRecycled.TextSchoolType.text = "Pre-school";
				}
				else if (dataModel.packInfo.seq < 8)
				{
					newOrRecycled.TextSchoolType.text = "Primary School";
				}
				else if (dataModel.packInfo.seq < 10)
				{
					newOrRecycled.TextSchoolType.text = "Junior High";
				}
				else if (dataModel.packInfo.seq < 14)
				{
					newOrRecycled.TextSchoolType.text = "High School";
				}
				else
				{
					newOrRecycled.TextSchoolType.text = "University";
				}

				// Only five rows exist; a pack with more than five sections indexes past this
				// array.
				Transform[] subpacks = new Transform[5];
				subpacks[0] = newOrRecycled.subPack_1;
				subpacks[1] = newOrRecycled.subPack_2;
				subpacks[2] = newOrRecycled.subPack_3;
				subpacks[3] = newOrRecycled.subPack_4;
				subpacks[4] = newOrRecycled.subPack_5;

				// All rows are hidden first, so a holder recycled from a larger pack keeps no
				// extra rows.
				for (int i = 0; i < subpacks.Length; i++)
				{
					subpacks[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < dataModel.packInfo.sections.Count; i++)
				{
					subpacks[i].gameObject.SetActive(true);

					subpacks[i].GetChild(0).GetComponent<TMP_Text>().text = dataModel.packInfo.sections[i].name;

					// Copied into a local so each click handler captures this section's seq, not
					// the loop index.
					int temp_seq = dataModel.packInfo.sections[i].seq;

					// Hint bands differ from the school bands: 1 gives 3, 2–4 give 4, 5–8 give 5,
					// 9–13 give 6, 14 and up give 7.
					if (dataModel.packInfo.seq > 13)
					{
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = "Max 7 characters";
					}
					else if (dataModel.packInfo.seq > 8)
					{
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = "Max 6 characters";
					}
					else if (dataModel.packInfo.seq > 4)
					{
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = "Max 5 characters";
					}
					else if (dataModel.packInfo.seq > 1)
					{
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = "Max 4 characters";
					}
					else
					{
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = "Max 3 characters";
					}

					subpacks[i].GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
					// Stops any shake left from an earlier binding without jumping to its end
					// values.
					subpacks[i].GetChild(1).DOKill(false);

					// Sections above current_section are locked and drawn at half alpha.
					if (temp_seq > GameControlScript.instance.current_section)
					{
						subpacks[i].GetChild(1).GetComponent<Button>().interactable = false;
						subpacks[i].GetChild(0).GetComponent<TMP_Text>().color = new Color32(200, 75, 000, 128);
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().color = new Color32(128, 128, 128, 128);
						subpacks[i].GetChild(3).gameObject.SetActive(false);
					}
					else
					{
						subpacks[i].GetChild(1).GetComponent<Button>().interactable = true;
						subpacks[i].GetChild(0).GetComponent<TMP_Text>().color = new Color32(200, 75, 000, 255);
						subpacks[i].GetChild(0).GetChild(0).GetComponent<TMP_Text>().color = new Color32(128, 128, 128, 255);

						subpacks[i].GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
						{
							OpenSectionFromPack(temp_seq);
						});

						// Child 3 is shown only for unlocked sections other than the current one.
						if (temp_seq != GameControlScript.instance.current_section)
						{
							subpacks[i].GetChild(3).gameObject.SetActive(true);
						}
						else
						{
							subpacks[i].GetChild(3).gameObject.SetActive(false);
						}

						if (temp_seq == GameControlScript.instance.current_section)
						{
							// Loops forever after a 1-second delay; it is stopped by the DOKill
							// above when the row is bound again.
							subpacks[i].GetChild(1).transform.DOShakeRotation(5.0f, 2.0f, 4, 90, true).SetDelay(1f).SetLoops(-1);
							subpacks[i].GetChild(1).transform.DOShakeScale(5.0f, 0.15f, 4, 90, true).SetDelay(1f).SetLoops(-1);
						}
					}
				}
			}

			void OpenSectionFromPack(int section_seq)
			{
                GameControlScript.instance.packScreen.SetActive(true);
                GameControlScript.instance.sectionScreen.SetActive(true);
                GameControlScript.instance.GoToSection_2(section_seq);
            }
        };

    }
}
