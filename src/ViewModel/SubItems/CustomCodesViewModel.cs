/*
 * Builds the flat, bindable node list for the custom-contract dialog: category rows, exchange
 * rows, optional product-class rows and contract rows. Each node is added right after its parent,
 * so the list reads depth-first. The constructor groups the user's codes by category and exchange,
 * then walks categories in contract-tree order. SelectCustomCode(DataItem) only records the
 * highlighted node. The parameterless SelectCustomCode confirms it when it holds a GoodsKey,
 * storing SelectedCode and closing the dialog; otherwise it shows an alert. RefreshCodePropertys
 * builds a similar exchange-first hierarchy and appends it to the same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TBPlus.Modules.Entities.Sys;
using TBPlus.Services.GoodsProperty;
using TBPlus.Services.Model.GoodsProperty;
using BriviVik.Modules.Services.Futures;
using tbnative;
using TBUtils.Common;
using BriviVik.Common;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 自选分类合约 ViewModel
    /// 与[DalnoTia.Modules.Quote.View.CustomCodesDialog]相对应
    /// </summary>
    public class CustomCodesViewModel
    {
        #region 属性
        /// <summary>
        /// Invoked only by SelectCustomCode after a contract is chosen. When it is null, nothing
        /// closes.
        /// </summary>
        public Action CloseDialog;
        /// <summary>
        /// 合成项列表
        /// </summary>
        public BindingList<DataItem> CustomDataItems { get; set; }

        /// <summary>
        /// 用户选中的数据项
        /// </summary>
        public DataItem SelectedDataItem { get; private set; }

        /// <summary>
        /// 选中编码
        /// </summary>
        public GoodsKey SelectedCode { get; private set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomCodesViewModel()
        {
            this.CustomDataItems = new BindingList<DataItem>();
            
            List<GoodsKey> gfkList = new List<GoodsKey>();
            GoodsPropertyService.Instance.GetAllUserCodeID(ref gfkList, true);
            // The capacity uses the number of codes, which is an upper bound on the number of
            // categories.
            Dictionary<NativeCategory, Dictionary<NativeExchange, List<GoodsKey>>> gfkDropdownTree = new Dictionary<NativeCategory, Dictionary<NativeExchange, List<GoodsKey>>>(gfkList.Count);
            foreach (GoodsKey gfk in gfkList)
            {
                Dictionary<NativeExchange, List<GoodsKey>> exDic;
                // Groups codes as category, then exchange, then list. For example, two futures
                // codes on one exchange give one category entry holding one exchange entry with a
                // list of two.
                if (!gfkDropdownTree.TryGetValue(gfk.Category, out exDic))
                {
                    exDic = new Dictionary<NativeExchange, List<GoodsKey>>();
                    gfkDropdownTree.Add(gfk.Category, exDic);
                }

                List<GoodsKey> gfkSubList;
                if (!exDic.TryGetValue(gfk.Exchange, out gfkSubList))
                {
                    gfkSubList = new List<GoodsKey>();
                    exDic.Add(gfk.Exchange, gfkSubList);
                }

                gfkSubList.Add(gfk);
            }

            NativeCategoryID categoryId = null;
            // The outer loop follows the catalog list, not the dictionary, so display order comes
            // from the contract tree. Categories without user codes are skipped, and user
            // categories absent from the catalog list never appear.
            IEnumerable<NativeCategory> catalogs = ContractPropertyData.ReadCatalogListOnContractTree();
            foreach (var catalog in catalogs)
            {
                Dictionary<NativeExchange, List<GoodsKey>> exDic;
                if (!gfkDropdownTree.TryGetValue(catalog, out exDic))
                {
                    continue;
                }
                // A fresh Guid gives every node a distinct UID.
                DataItem tmpCatalogItem = new DataItem(catalog) { UID = Guid.NewGuid() };
                this.CustomDataItems.Add(tmpCatalogItem);
                foreach (KeyValuePair<NativeExchange, List<GoodsKey>> exPair in exDic)
                {
                    NativeExchange exchange = exPair.Key;
                    DataItem exchangeItem = new DataItem(exchange, tmpCatalogItem) { UID = Guid.NewGuid() };
                    // Children are keyed by the exchange's string form.
                    tmpCatalogItem.AddChild(exchange.ToString(), exchangeItem);
                    this.CustomDataItems.Add(exchangeItem);

                    foreach (GoodsKey gfk in exPair.Value)
                    {
                        // Categories that have sub-classes get a class node between the exchange
                        // and the contract. Other categories attach contracts directly under the
                        // exchange, as in the else branch.
                        if (GoodsPropertyService.Instance.IsBigCategoryHaveCategory(gfk.Category))//大类下有小类
                        {
                            // The code proceeds only when the lookup returns an empty string and
                            // yields a class code. Contracts failing either check are not shown at
                            // all.
                            if (string.IsNullOrEmpty(GoodsPropertyService.Instance.GetCategoryIdByCodeId(gfk, ref categoryId)))
                            {
                                if (null != categoryId && !string.IsNullOrEmpty(categoryId.CategoryCode))
                                {
                                    DataItem categoryIdItem;
                                    // A class node is created once per CategoryCode under each
                                    // exchange and reused by later contracts of the same class.
                                    if (!exchangeItem.DtSubDatas.TryGetValue(categoryId.CategoryCode, out categoryIdItem))
                                    {
                                        categoryIdItem = new DataItem(categoryId, exchangeItem) { UID = Guid.NewGuid() };
                                        NativeCodeID tmpId = new NativeCodeID();
                                        // The lookup key joins class code and exchange with a dot,
                                        // for example code "X" on exchange "Y" gives "X.Y". When
                                        // the lookup succeeds, the node takes that contract's code
                                        // name; otherwise the name DataItem gave it stays.
                                        if (DataManager.Instance.NativeCodeProperty.GetCodeidByCodeExchange(string.Format("{0}.{1}", categoryId.CategoryCode, exchange), ref tmpId).Succcess)
                                        {
                                            categoryIdItem.Name = BriviVik.Modules.Services.Futures.DataManager.Instance.DataCenter.ContractPropertyData.ReadCodeName(tmpId).CodeName;
                                        }
                                        exchangeItem.AddChild(categoryId.CategoryCode, categoryIdItem);
                                        // The class node is added to the flat list before its
                                        // first contract, keeping parent-first order.
                                        this.CustomDataItems.Add(categoryIdItem);
                                    }

                                    DataItem goodsItem = new DataItem(gfk, categoryIdItem, true) { UID = Guid.NewGuid() };
                                    categoryIdItem.AddChild(gfk.Goods, goodsItem);
                                    this.CustomDataItems.Add(goodsItem);
                                }
                            }
                        }
                        else
                        {
                            DataItem detailItem = new DataItem(gfk, exchangeItem, true) { UID = Guid.NewGuid() };
                            exchangeItem.AddChild(gfk.Goods, detailItem);
                            this.CustomDataItems.Add(detailItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中自选品种
        /// </summary>
        public void SelectCustomCode()
        {
            // The null-conditional makes an empty selection fail this check too. Category,
            // exchange and class nodes hold other data, so selecting one leads to the alert.
            if (SelectedDataItem?.Data is GoodsKey)
            {
                this.SelectedCode = SelectedDataItem.Data as GoodsKey;
                this.CloseDialog?.Invoke();//关闭对话框
            }
            else
            {
                // Asks the user to pick a contract item first; SelectedCode and the dialog stay as
                // they were.
                ClientMessage.Alert(BriviVik.Common.Resources.Prompt, "请先选取一个合约项。");
            }
        }

        /// <summary>
        /// 定位自选品种
        /// </summary>
        public void SelectCustomCode(DataItem dataItem)
        {
            // Only records the node; nothing is confirmed or closed here.
            this.SelectedDataItem = dataItem;
        }

        /// <summary>
        /// Builds an exchange, then category-code, then contract hierarchy and appends rows to
        /// CustomDataItems without clearing it first.
        /// </summary>
        private void RefreshCodePropertys()
        {
            List<GoodsKey> gfkList = new List<GoodsKey>();
            GoodsPropertyService.Instance.GetAllUserCodeID(ref gfkList, true);
            // Keyed by the GoodsKey itself, so a duplicate code in the list makes ToDictionary
            // throw an ArgumentException.
            Dictionary<GoodsKey, GoodsKey> gfkDroDownTree = gfkList.ToDictionary(c => c);

            Dictionary<NativeExchange, DataItem> exchangeDic = new Dictionary<NativeExchange, DataItem>();
            Dictionary<NativeCategory, HashSet<NativeExchange>> categoryExchangeDic = new Dictionary<NativeCategory, HashSet<NativeExchange>>();//添加索引
            NativeCategoryID categoryId = null;

            foreach (var goodsKey in gfkDroDownTree)
            {
                // Reset on each pass so a previous contract's class cannot carry over.
                categoryId = null;
                // If the class lookup fails, categories with sub-classes skip the contract. Other
                // categories fall back to GetAllCategoryIdByCodeId and skip the contract only if
                // that also fails.
                if (!string.IsNullOrEmpty(GoodsPropertyService.Instance.GetCategoryIdByCodeId(goodsKey.Key, ref categoryId))
                    || null == categoryId
                    || string.IsNullOrEmpty(categoryId.CategoryCode))
                {
                    if (GoodsPropertyService.Instance.IsBigCategoryHaveCategory(goodsKey.Key.Category))
                    {
                        continue;
                    }
                    categoryId = null;
                    if (!string.IsNullOrEmpty(GoodsPropertyService.Instance.GetAllCategoryIdByCodeId(goodsKey.Key, ref categoryId, false))
                        || categoryId == null
                        || string.IsNullOrEmpty(categoryId.CategoryCode))
                    {
                        continue;
                    }
                }
                HashSet<NativeExchange> exSet;
                if (!categoryExchangeDic.TryGetValue(goodsKey.Key.Category, out exSet))
                {
                    exSet = new HashSet<NativeExchange>();
                    categoryExchangeDic.Add(goodsKey.Key.Category, exSet);
                }
                if (!exSet.Contains(goodsKey.Key.Exchange))
                {
                    exSet.Add(goodsKey.Key.Exchange);
                }

                // One exchange node per exchange, shared across categories and created without a
                // parent.
                if (!exchangeDic.ContainsKey(goodsKey.Key.Exchange))
                {
                    exchangeDic.Add(goodsKey.Key.Exchange, new DataItem(goodsKey.Key.Exchange));
                }
                DataItem exDataItem = exchangeDic[goodsKey.Key.Exchange];

                // Class nodes under an exchange are keyed by the string from
                // CategoryIdToKeyString.
                var categoryCode = GoodsPropertyService.CategoryIdToKeyString(categoryId);
                if (!exDataItem.DtSubDatas.ContainsKey(categoryCode))
                {
                    //为名称赋值
                    if (goodsKey.Key.Category == NativeCategory.Futures || goodsKey.Key.Category == NativeCategory.FutureOption)
                    {
                        categoryId.CategoryName = GoodsPropertyService.Instance.GetCategoryNameByGoods(goodsKey.Key);
                    }
                    else if (goodsKey.Key.Category == NativeCategory.CustomFutureIndices
                        || goodsKey.Key.Category == NativeCategory.CustomIndices)
                    {
                        categoryId.CategoryName = GoodsPropertyService.Instance.GetClassificationDesc(Convert.ToInt32(categoryId.CategoryCode));
                    }

                    exDataItem.DtSubDatas.Add(categoryCode, new DataItem(categoryId, exDataItem) { UID = Guid.NewGuid() });
                }
                DataItem catIdDataItem = exDataItem.DtSubDatas[categoryCode];

                // Indexer assignment, so a repeated goods key under one class replaces the earlier
                // node instead of throwing.
                catIdDataItem.DtSubDatas[goodsKey.Key.Goods] = new DataItem(goodsKey.Key, catIdDataItem, true) { UID = Guid.NewGuid() };
            }

            // Exchange order is the dictionary's enumeration order.
            List<DataItem> tempList = exchangeDic.Values.ToList();

            // These flags emit an exchange row and a class row lazily, once each, and only when
            // some contract beneath has IsUser set. For example, an exchange with two classes
            // where only the second has a user contract adds the exchange row, the second class
            // row, and that class's contracts.
            bool exchanestate = false, catagorystate = false;
            int categoryId1 = 0, catagorySeq = 0, detailSeq = 0;
            foreach (DataItem exDataItem in tempList)
            {
                // ReSortDtSubItem runs before the inner loops number the children, so each nSeq
                // follows the order left after that call.
                exDataItem.nSeq = categoryId1++;
                exchanestate = false;
                exDataItem.ReSortDtSubItem();
                catagorySeq = 0;
                foreach (KeyValuePair<string, DataItem> cat in exDataItem.DtSubDatas)
                {
                    cat.Value.nSeq = catagorySeq++;
                    catagorystate = false;
                    cat.Value.ReSortDtSubItem();
                    detailSeq = 0;
                    foreach (KeyValuePair<string, DataItem> detailitem in cat.Value.DtSubDatas)
                    {
                        detailitem.Value.nSeq = detailSeq++;
                        if (detailitem.Value.IsUser)
                        {
                            if (!exchanestate)
                            {
                                exchanestate = true;
                                // 交易所行
                                this.CustomDataItems.Add(exDataItem);
                            }

                            if (!catagorystate)
                            {
                                catagorystate = true;
                                // 品种类型行
                                this.CustomDataItems.Add(cat.Value);
                            }

                            //Goods行
                            this.CustomDataItems.Add(detailitem.Value);
                        }
                    }
                }
            }
        }
    }
}
