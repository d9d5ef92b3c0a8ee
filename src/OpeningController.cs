/*
 * Plays the intro video when the scene starts, then loads loadSceneName either delayLoadScene
 * seconds after the video reaches its end or at once when the player clicks during playback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class OpeningController : MonoBehaviour {
    //variable
    public VideoPlayer videoPlayer;
    public string loadSceneName = "Landing";
    public float delayLoadScene = 0.5f;

    void Awake()
    {
        Debug.Log("Awake");
        videoPlayer.loopPointReached += VideoEnd;        
    }

    void Start()
    {
        Debug.Log("Start");
        videoPlayer.Play();
    }

    void Update()
    {
        if (videoPlayer.isPlaying && Input.GetMouseButtonDown(0))
        {
            videoPlayer.Stop();
            Debug.Log("VideoSkip");
            SceneManager.LoadScene(loadSceneName);
        }
    }

    void VideoEnd(VideoPlayer source)
    {
        Debug.Log("VideoEnd");
        // Invoke finds LoadNextScene by its name, so renaming that method silently stops the
        // delayed load.
        Invoke("LoadNextScene", delayLoadScene);        
    }
    void LoadNextScene()
    {        
        SceneManager.LoadScene(loadSceneName);
    }
}
