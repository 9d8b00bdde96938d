/*
 * Feeds a scroll view with level request items and lays them out horizontally. Awake fills it with
 * eight default requests, SetLayout places each element by the number in its name, and SetItem
 * shows each request's accepted state on its toggle.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelScrollview : AdaptiveScrollView<LevelRequest> {

  public static LevelScrollview Instance;

  public LevelScrollview() {}

  void Awake(){
    base.Awake();
    Instance = this;

    if (Manager.Log) Debug.Log("Awake RequestsScrollview");
    // Eight placeholder requests, none accepted, are the only data, and Reset is called only after
    // data is assigned so it sees these eight items.
    List<LevelRequest> requests = new List<LevelRequest>();
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());
    requests.Add(new LevelRequest());

    data = requests;

    Reset ();
  }

  // Set the position of a same item childs
  public override void SetLayout()
  {
    if(Manager.Log) Debug.Log("SetLayout 3");

    for(int i = 0;i < availableElements;i++){
      // The element name must parse as an integer or int.Parse throws; for name "3" and gridSize
      // 100, x becomes 299.9 while y and z stay as they were.
      elements[i].localPosition = new Vector3(
        int.Parse(elements[i].name) * gridSize - 0.1f,
           elements[i].localPosition.y, elements[i].localPosition.z 
      );

    }

  }

  // Set data values in object
  public override void SetItem(Transform t, LevelRequest o){

    if(Manager.Log) Debug.Log("SetItem 3");
    
    if(o.accepted){
      t.Find("Toggle").Find("ToggleOn").gameObject.SetActive(true);      
    }else{
      t.Find("Toggle").Find("ToggleOn").gameObject.SetActive(false);
    }

  }


}

public class LevelRequest{
  
  public bool accepted = false;
  public string name = "AAAAAAAA";
  public string id = string.Empty;

  public LevelRequest() {
        
  }
  
}
