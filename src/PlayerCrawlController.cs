using UnityEngine;

[System.Serializable]
public class FullBodyIKTargets
{
    public Transform leftHandTarget;
    public Transform leftElbowTarget;
    public Transform rightHandTarget;
    public Transform rightElbowTarget;
    public Transform leftFootTarget;
    public Transform leftKneeTarget;
    public Transform rightFootTarget;
    public Transform rightKneeTarget;

    /// <summary>
    /// All eight targets are expected to share this parent, so moving it moves every target
    /// together. Throws if leftHandTarget is unset.
    /// </summary>
    public Transform container { get { return leftHandTarget.parent; } }
}

/// <summary>
/// Steps through fall, blend and crawl states. Update drives the state logic; FixedUpdate only runs
/// the crawl physics step.
/// </summary>
public class PlayerCrawlController : MonoBehaviour
{
    public enum CrawlState
    {
        WAIT_FOR_FALL,
        BLEND_TO_IK_GOALS,
        CRAWLING
    };

    public CrawlState crawlState;
    public bool playerCrawlEnabled = true;

    public Animator animator;
    public FullBodyIKTargets ikTargets;

    public float crawlSpeed = 1;

    public float blendTime = 1.0f;
    private float m_blendStartTime;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        switch (crawlState)
        {
            case CrawlState.WAIT_FOR_FALL: UpdateWaitForFall(); break;
            case CrawlState.BLEND_TO_IK_GOALS: UpdateBlendToIKGoals(); break;
            case CrawlState.CRAWLING: UpdateCrawl(); break;
        }
    }

    void FixedUpdate()
    {
        switch (crawlState)
        {
            case CrawlState.CRAWLING: FixedUpdateCrawl(); break;
        }
    }

    private void StartFall()
    {
        crawlState = CrawlState.WAIT_FOR_FALL;
    }

    private void UpdateWaitForFall()
    {

    }

    /// <summary>
    /// Entry point for the fall to end; this is what starts the blend into IK.
    /// </summary>
    public void FinishedFalling()
    {
        StartBlendToIKGoals();
    }

    //This is where we transition to using IK.
    private void StartBlendToIKGoals()
    {
        crawlState = CrawlState.BLEND_TO_IK_GOALS;

        //Destroy our animator so it doesn't mess with the playerCrawlController.
        Destroy(animator);

        //Let's not do IK if we've disabled.
        if (!playerCrawlEnabled)
        {
            enabled = false;
            return;
        }

        //We shouldn't fix transforms and we should start with no weight.     
        PlayerIKManager.Me.SetFullBodyLimbIKTargets(ikTargets, 0f);
        PlayerIKManager.Me.fullBodyFixTransforms = false;

        //Initialize the IK targets.
        InitializeIKTargets();

        m_blendStartTime = Time.time;
    }

    private void InitializeIKTargets()
    {
        //Parent the ik targets to this.
        ikTargets.container.parent = transform;
    }

    private void UpdateBlendToIKGoals()
    {
        // Weight rises linearly from 0 to 1 over blendTime seconds. With blendTime 1 and 0.25 s
        // elapsed, weight is 0.25. A blendTime of 0 gives infinity or NaN; Clamp01 takes infinity
        // to 1.
        float weight = Mathf.Clamp01((Time.time - m_blendStartTime) / blendTime);

        PlayerIKManager.Me.fullBodyIKWeight = weight;

        //Once we're all the way there, start crawling.
        if (weight >= 1.0f)
            StartCrawling();
    }

    private void StartCrawling()
    {
        crawlState = CrawlState.CRAWLING;
    }

    private void UpdateCrawl()
    {

    }

    private void FixedUpdateCrawl()
    {
       
    }
}
