/*
 * Shows one resource type's amount in an animated counter. Awake seeds the counter from the active
 * session. After that, observer messages keyed "resource" whose first data item matches rType
 * update it, with the new value taken from the third data item.
 */
using UnityEngine;
using TMPro;

public class ResourceInfoDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
    public AnimatedTextIncrease displayText;

    public ResourceHolder.RESOURCE_TYPE rType;
    

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if(message.key == "resource")
        {
            if((ResourceHolder.RESOURCE_TYPE)message.data[0] == rType)
            {
                displayText.SetValue((int)message.data[2]);
            }
            
        }
    }

    private void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("resources", this);

        displayText.SetValue(Profile.getInstance().activeSession.resources.GetValue(rType));
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
