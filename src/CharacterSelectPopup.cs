/*
 * Shows every entry of HERONetwork.ModelInfo.ModelList as a character icon in a grid, lets the
 * player check one, and passes that model to a callback when OK is tapped. Init builds the icons
 * in a coroutine that sets m_generatedCharactersFlag when it finishes. The sorting, filtering,
 * team-marking and selection coroutines each wait on that flag, so callers may start them right
 * after Init. Sorting only changes the order of grid children and filtering only changes whether
 * they are active, so the sort and filter popups can each reapply their step without undoing the
 * other. SortFilterManager keeps the current sort and filter settings.
 */
using HERO;
using HERO.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectPopup : UIBase
{
    /// <summary>
    /// Model whose icon is checked. Only SetSelectedModel_IE sets it, and it stays null while
    /// nothing is checked; OnTapOK passes this value on.
    /// </summary>
    protected ModelData m_selectModel;
    protected Action<ModelData> m_selectCallback;

    /// <summary>
    /// False while icons are being rebuilt. The *_IE coroutines poll it each frame so they never
    /// work on a grid that is still being generated.
    /// </summary>
    protected bool m_generatedCharactersFlag = false;

    /// <summary>
    /// Call once after instantiation, because each call adds another listener to the same buttons.
    /// </summary>
    public void Init()
    {
        m_selectCallback = null;
        m_selectModel = null;

        GetComponentFromName<Button>("@SelectOK").onClick.AddListener(OnTapOK);
        BtnOKInteractable = true;

        GetComponentFromName<Button>("@SelectCancel").onClick.AddListener(OnTapCancel);
        // Copy stays hidden unless SetTeamInfo is called.
        GetComponentFromName<Button>("@Copy").gameObject.SetActive(false);

        SetFilterButton();
        GetComponentFromName<ButtonEx>("@Filter").AddOnClickAction(() => {
            SEManager.Play("se101");
            var filter = SortFilterManager.SharedInstance.ShowCharacterNameFilterPopup();
            filter.Init((charCN) => {
                SetFilterButton();
                var filteredModels = new List<ModelData>(HERONetwork.ModelInfo.ModelList);
                // A charCN of 0 means no filter, so every model stays visible. Otherwise only
                // models of that character are kept: charCN 5 keeps just the models whose
                // CharacterCN is 5.
                if(charCN != 0) {
                    filteredModels = HERONetwork.ModelInfo.ModelList.FindAll(i => i.CharacterCN == charCN);
                }
                // Only active state changes here, so the order from the last sort is kept.
                FilterModels(filteredModels);
                Destroy(filter.gameObject);
            });
        });

        SetSortButton();
        GetComponentFromName<ButtonEx>("@Sort").AddOnClickAction(() => {
            SEManager.Play("se101");
            var sort = SortFilterManager.SharedInstance.ShowCharacterChangeSortPopup();
            sort.SetCallBack(() => {
                SetSortButton();
                // The full list is sorted, not just the visible models, so hidden icons also get a
                // position and show up in order when the filter changes.
                var sortedModels = SortFilterManager.SharedInstance.SortModels(HERONetwork.ModelInfo.ModelList);
                SortModels(sortedModels);
                Destroy(sort.gameObject);
            });
        });
        // Registered before the first SortModels call so the initial order already uses this
        // popup's default comparison, including any subclass override.
        SortFilterManager.SharedInstance.SetModelSortDefaultCompareFuncOverride(CompareFuncDefaultOverride);
        var allModels = new List<ModelData>(HERONetwork.ModelInfo.ModelList);
        // Icons are generated from the unsorted list. The sort and filter coroutines started next
        // wait for generation to finish, then reorder and reveal icons using the manager's current
        // settings.
        GenerateModels(allModels);
        allModels = SortFilterManager.SharedInstance.SortModels(allModels);
        SortModels(allModels);
        allModels = SortFilterManager.SharedInstance.FilterModels(allModels);
        FilterModels(allModels);
    }

    /// <summary>
    /// Passes the current selection to the callback even when it is null. The popup itself stays
    /// open.
    /// </summary>
    protected virtual void OnTapOK()
    {
        if(m_selectCallback != null) {
            m_selectCallback(m_selectModel);
        }
    }

    protected virtual void OnTapCancel()
    {
        SEManager.Play("se102");
        // Closes without calling the select callback.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Shows the Copy button. Tapping it opens PopupCharacterCopy under this popup's parent and
    /// passes it the given team values.
    /// </summary>
    public void SetTeamInfo(int teamNo, int editType, int position)
    {
        GetComponentFromName<Button>("@Copy").gameObject.SetActive(true);
        GetComponentFromName<ButtonEx>("@Copy").AddOnClickAction(() => {
            SEManager.Play("se101");
            GameObject prefab = Instantiate(GetObject("PopupCharacterCopy") as GameObject, this.transform.parent);
            var script = prefab.GetComponent<PopupCharacterCopy>();
            script.Init(teamNo, editType, position);
        });
    }

    protected void GenerateModels(List<ModelData> models = null)
    {
        // Cleared before the coroutine starts so that any waiting coroutine started afterwards
        // holds off until the new icons exist.
        m_generatedCharactersFlag = false;
        StartCoroutine(GenerateModels_IE(models));
    }

    protected virtual IEnumerator GenerateModels_IE(List<ModelData> models = null)
    {
        // Only children that carry a CommonCharacterIcon are removed; other grid children stay.
        foreach (Transform tr in GetComponentFromName<GridLayoutGroup>("@Grid").transform) {
            if (tr.GetComponent<CommonCharacterIcon>() == null) continue;
            Destroy(tr.gameObject);
        }
        // A null list means every model is used.
        if (models == null)
        {
            models = HERONetwork.ModelInfo.ModelList;
        }

        foreach (var model in models)
        {
            GameObject prefab = Instantiate(GetObject("CommonChara") as GameObject, GetComponentFromName<GridLayoutGroup>("@Grid").transform);
            CommonCharacterIcon commonChara = prefab.GetComponent<CommonCharacterIcon>();

            InitCommonCharacterIcon(model, commonChara);
        }

        // Icons start inactive, so the count reads 0 until FilterModels activates some.
        SetCharacterNum(0);

        // Waiting a frame lets the destroyed icons go and the layout settle. Only then is the
        // scroll reset to the top and the flag set to release waiting coroutines.
        yield return new WaitForEndOfFrame();

        GetComponentFromName<ScrollRect>("@ScrollView").verticalNormalizedPosition = 1;

        m_generatedCharactersFlag = true;
    }

    /// <summary>
    /// Subclasses can override this. The base version leaves the icon unchecked, not in a team,
    /// without the dispatch rate and hidden, and sends its taps to OnTapCommonCharacter.
    /// </summary>
    protected virtual void InitCommonCharacterIcon(ModelData model, CommonCharacterIcon commonChara)
    {
        commonChara.Init(model);
        commonChara.IsCheck = false;
        commonChara.SetOnTapCallback(OnTapCommonCharacter);
        commonChara.Rarity = model.Rarity;
        commonChara.IsTeam = false;
        commonChara.ShowDispatchRate = false;
        commonChara.gameObject.SetActive(false);
    }

    protected void SortModels(List<ModelData> models)
    {
        StartCoroutine(SortModels_IE(models));
    }

    protected IEnumerator SortModels_IE(List<ModelData> models)
    {
        while (!m_generatedCharactersFlag) {
            yield return null;
        }

        // Maps each ModelCN to its position in the sorted list; if a ModelCN appears twice, the
        // later index wins. For example, sorted CNs [7, 3, 9] give 7→0, 3→1 and 9→2, so the icon
        // for 3 becomes the second child.
        Dictionary<int, int> modelIndex = new Dictionary<int, int>();
        for (int i = 0; i < models.Count; i++)
        {
            modelIndex[models[i].ModelCN] = i;
        }

        var charaIconList = new List<CommonCharacterIcon>();
        foreach (Transform tr in GetComponentFromName<GridLayoutGroup>("@Grid").transform) {
            var charaIcon = tr.GetComponent<CommonCharacterIcon>();
            if (charaIcon == null) continue;
            charaIconList.Add(charaIcon);
        }

        foreach (var pair in modelIndex) {
            var icon = charaIconList.Find(x => x.ModelCN == pair.Key);
            int index = int.MaxValue;
            if (modelIndex.ContainsKey(icon.ModelCN))
                index = modelIndex[icon.ModelCN];
            icon.transform.SetSiblingIndex(index);
        }
    }

    protected void FilterModels(List<ModelData> models)
    {
        StartCoroutine(FilterModels_IE(models));
    }

    protected IEnumerator FilterModels_IE(List<ModelData> models)
    {
        while (!m_generatedCharactersFlag) {
            yield return null;
        }

        // Set of ModelCNs to show. Any icon whose ModelCN is absent is hidden, so an empty list
        // hides every icon and the count shows 0.
        var enableModelCN = new HashSet<int>();
        foreach (var model in models)
        {
            enableModelCN.Add(model.ModelCN);
        }

        int activeCount = 0;
        foreach (Transform tr in GetComponentFromName<GridLayoutGroup>("@Grid").transform) {
            var charaIcon = tr.GetComponent<CommonCharacterIcon>();
            if (charaIcon == null) continue;
            if (enableModelCN.Contains(charaIcon.ModelCN)) {
                tr.gameObject.SetActive(true);
                activeCount++;
            } else {
                tr.gameObject.SetActive(false);
            }
        }
        SetCharacterNum(activeCount);
    }

    protected void SetCharacterNum(int num) {
        GetComponentFromName<Text>("@ModelCount").text = "キャラ数 " + num;
    }

    public void SetCallBacks(Action<ModelData> selectAction){
        m_selectCallback = selectAction;
    }

    public void SetTeamModels(List<int> modelCNs){
        StartCoroutine(SetTeamModels_IE(modelCNs));
    }

    /// <summary>
    /// Marks an icon as a team member when its ModelCN is in modelCNs and unmarks the rest, so an
    /// empty list clears every mark.
    /// </summary>
    protected IEnumerator SetTeamModels_IE(List<int> modelCNs){
        while (!m_generatedCharactersFlag) {
            yield return null;
        }
        foreach (Transform tr in GetComponentFromName<GridLayoutGroup>("@Grid").transform) {
            var charaIcon = tr.GetComponent<CommonCharacterIcon>();
            if (charaIcon == null) continue;
            charaIcon.IsTeam = modelCNs.Contains(charaIcon.ModelCN);
        }
    }

    public void SetSelectedModel(ModelData model, bool value){
        // Cleared at once, so OnTapOK passes null until the coroutine finds a matching icon.
        m_selectModel = null;
        StartCoroutine(SetSelectedModel_IE(model, value));
    }

    protected virtual IEnumerator SetSelectedModel_IE(ModelData model, bool value){
        while (!m_generatedCharactersFlag) {
            yield return null;
        }
        foreach (Transform tr in GetComponentFromName<GridLayoutGroup>("@Grid").transform) {
            var charaIcon = tr.GetComponent<CommonCharacterIcon>();
            if (charaIcon == null) continue;
            // Only icons matching the model's ModelCN end up checked. If value is false or the
            // model is null, every icon is unchecked and the selection stays null.
            if (value && model != null && charaIcon.ModelCN == model.ModelCN) {
                charaIcon.IsCheck = true;
                m_selectModel = model;
            }else{
                charaIcon.IsCheck = false;
            }
        }
    }

    protected virtual void OnTapCommonCharacter(CommonCharacterIcon tapIcon)
    {
        SEManager.Play("se101");
        // Works as a toggle: tapping an unchecked icon selects it and clears the others, and
        // tapping the checked one clears the selection.
        SetSelectedModel(tapIcon.Model, !tapIcon.IsCheck);
    }

    /// <summary>
    /// Write-only; it just sets the OK button's interactable flag.
    /// </summary>
    protected bool BtnOKInteractable
    {
        set{
            GetComponentFromName<Button>("@SelectOK").interactable = value;
        }
    }

    protected virtual void SetFilterButton()
    {
        // A filter CharacterCN above 0 means a filter is on, which is shown by tinting the button.
        if(SortFilterManager.SharedInstance.CurrentModelFilterCharaCN>0){
            GetComponentFromName<Image>("@Filter").color = SortFilterManager.SharedInstance.activeColor;
        }else{
            GetComponentFromName<Image>("@Filter").color = Color.white;
        }
    }

    protected virtual void SetSortButton()
    {
        if(SortFilterManager.SharedInstance.CurrentModelSort){
            GetComponentFromName<Image>("@Sort").color = SortFilterManager.SharedInstance.activeColor;
        }else{
            GetComponentFromName<Image>("@Sort").color = Color.white;
        }
        // The label is an order arrow (▲ ascending, ▼ descending, none otherwise) followed by the
        // generic sort label when no attribute is set, or the manager's current sort text
        // otherwise.
        string text = string.Empty;
        if( SortFilterManager.SharedInstance.CurrentModelSortOrder == SortFilterManager.Order.ASC ){
            text += "▲";
        }
        else if( SortFilterManager.SharedInstance.CurrentModelSortOrder == SortFilterManager.Order.DESC ){
            text += "▼";
        }
        if( SortFilterManager.SharedInstance.CurrentModelSortAttr == SortFilterManager.Attr.NONE ){
            text += "ソート";
        }else{
            text += SortFilterManager.SharedInstance.characterChangeSortText;
        }
        GetComponentFromName<Image>("@Sort").gameObject.FindObjectFromName<Text>("Text").text = text;
    }

    /// <summary>
    /// Init registers this as the default comparison. Subclasses can override it to change the
    /// default order; the base version just delegates.
    /// </summary>
    protected virtual int CompareFuncDefaultOverride(ModelData a, ModelData b) {
        return SortFilterManager.CompareModelsByDefault(a, b);
    }
}
