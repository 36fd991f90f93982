/*
 * Watches App.storyPage each frame. When it changes while App.isFinish is false and the page
 * passes App.StoryPageMAX, story mode ends through BackTrans. Start resets both page counters to
 * 0.
 */
using UnityEngine;
using SylaRiaFramework;

public class StoryManager : MonoBehaviour {
	
	int page;
	
	
	// Use this for initialization
	void Start () {
        App.storyPage = 0;
        page = 0;
	}
	
	// Update is called once per frame
	void Update () {

        if (App.isFinish) return;

        // Acts only on a change, so UpdatePage runs once per new page value.
        if (page == App.storyPage) return;

        page = App.storyPage;

        UpdatePage();
	

	}

    void UpdatePage()
    {
        if (page > App.StoryPageMAX)
        {
            App.isStoryModeAnim = false;
            CameraUtility.instance.BackTrans();


        }
        

    }
}
