/*
 * Forwards selection of this object to gameModule.OnInputSelect, as an InputField or a
 * TMP_InputField depending on isTMPro, through a Select entry bound on its EventTrigger in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIUtility : MonoBehaviour
{
    
    public GameModule gameModule;
    public bool isTMPro;

    private void Awake()
    {
        BindUIEvent(EventTypeEnum.OnSelect, OnInputSelect, this.transform);
    }

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnInputSelect(BaseEventData data)
    {
        Debug.Log(gameObject.name);
        if (!isTMPro) {
            gameModule.OnInputSelect(this.gameObject.GetComponent<InputField>());
        } else {
            gameModule.OnInputSelect(this.gameObject.GetComponent<TMPro.TMP_InputField>());
        }
    }

    public static void BindUIEvent(EventTypeEnum type, UnityEngine.Events.UnityAction<BaseEventData> uiEvent, Transform trans)
    {
        // A missing EventTrigger is added with a warning, so the entry always has a component to
        // join.
        if (!trans.GetComponent<EventTrigger>())
        {
            Debug.LogWarningFormat("组件未添加EventTrigger，UIUtility已为其添加，请注意");
            trans.gameObject.AddComponent<EventTrigger>();
        }
        //使用自己做的委托参数来定义
        UnityEngine.Events.UnityAction<BaseEventData> action = new UnityEngine.Events.UnityAction<BaseEventData>(uiEvent);
        EventTrigger.Entry event1 = new EventTrigger.Entry();
        // Each call adds a new entry, so binding twice fires the callback twice; an enum value not
        // handled here leaves eventID at its default.
        switch (type)
        {
            case EventTypeEnum.OnSelect:
                //指定事件的来源
                event1.eventID = EventTriggerType.Select;
                break;
            case EventTypeEnum.Deselect:
                event1.eventID = EventTriggerType.Deselect;
                break;
        }
      
        event1.callback.AddListener(action);
        trans.GetComponent<EventTrigger>().triggers.Add(event1);
    }
}
