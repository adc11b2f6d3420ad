/*
 * Records a rigidbody's position and velocity into a fixed-size byte buffer on each physics step,
 * writes that buffer to a .bytes asset, and later loads and replays it as a keyframed motion. Init
 * must run before Record, because FixedUpdate writes into the buffer and rigidbody that Init sets
 * up. StopRecording writes the frame count into the buffer header, so it has to run before
 * SaveAnimation. LoadAnim fills the position and velocity arrays that Play and Update read.
 * mCurrentFrame is shared: it is the write slot while recording and the playback index while
 * playing.
 */
using System;
using UnityEngine;

public class BakedAnimation : MonoBehaviour
{
    int mCurrentFrame;
    bool mPlaying;
    bool mRecordEnabled;
    Rigidbody mRB;
    Vector3[] mPositions;
    Vector3[] mVelocities;
    int mTotalFrames;

    /// <summary>
    /// mInterpTime counts frames still owed to playback, with mFrameTimeOffset seconds per frame
    /// (0.02 s, so 50 frames per second).
    /// </summary>
    float mInterpTime;
    float mFrameTimeOffset = 0.02f;

    int maxFrames = 10000;
    /// <summary>
    /// Each frame is six 4-byte floats (position xyz, then velocity xyz), giving 24 bytes. The
    /// buffer holds 10000 such slots, 240000 bytes. Slot 0 holds the header.
    /// </summary>
    int mFrameSizeBytes = 24;
    byte[] mRecordingDataBytes;

    // Use this for initialization
    void Start()
    {
    }

    public void Init()
    {
        mRB = GetComponent<Rigidbody>();
        mRecordingDataBytes = new byte[maxFrames * mFrameSizeBytes];
        mRecordEnabled = false;
        mPlaying = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The T key ends a recording in progress and saves it under a fixed name, but only while
        // Manager.devVersion is true.
        if (Input.GetKeyDown(KeyCode.T) && mRecordEnabled && Manager.devVersion)
        {
            StopRecording();
            SaveAnimation("JumperMotion/flight");
        }

        if (mPlaying)
        {
            // For example, with deltaTime 0.05 this adds 2.5, so two whole frames are consumed
            // below and 0.5 is carried over to the next Update.
            mInterpTime += Time.deltaTime / mFrameTimeOffset;

            // The object moves toward the next key at the speed stored in the current key's
            // velocity, so it does not snap onto the recorded positions.
            transform.position = Vector3.MoveTowards(transform.position, mPositions[mCurrentFrame + 1], mVelocities[mCurrentFrame].magnitude * Time.deltaTime);

            if (mInterpTime >= 1)
            {
                int ii = (int)mInterpTime;

                mInterpTime -= ii;

                mCurrentFrame += ii;

                // Playback ends once no next key is left for the MoveTowards target.
                if (mCurrentFrame + 1 >= mTotalFrames)
                {
                    mPlaying = false;
                }
            }
        }
    }

    public void Record()
    {
        Debug.Log("Baked anim recording started");
        // Recording starts at slot 1 because slot 0 is kept for the frame-count header that
        // StopRecording writes.
        mCurrentFrame = 1;
        mRecordEnabled = true;
    }

    void FixedUpdate()
    {

        if (mRecordEnabled)
        {
            // Each component goes to a fixed offset inside the frame's slot. For slot 3 the base
            // is 72, so x, y and z sit at bytes 72, 76 and 80, and the velocity at 84, 88 and 92.
            Buffer.BlockCopy(BitConverter.GetBytes(mRB.position.x), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes, sizeof(float));
            Buffer.BlockCopy(BitConverter.GetBytes(mRB.position.y), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes + 4, sizeof(float));
            Buffer.BlockCopy(BitConverter.GetBytes(mRB.position.z), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes + 8, sizeof(float));

            Buffer.BlockCopy(BitConverter.GetBytes(mRB.velocity.x), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes + 12, sizeof(float));
            Buffer.BlockCopy(BitConverter.GetBytes(mRB.velocity.y), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes + 16, sizeof(float));
            Buffer.BlockCopy(BitConverter.GetBytes(mRB.velocity.z), 0, mRecordingDataBytes, mCurrentFrame * mFrameSizeBytes + 20, sizeof(float));

            mCurrentFrame++;

            // Recording turns itself off when the counter reaches 9999, so the last slot written
            // is 9998.
            if (mCurrentFrame == maxFrames - 1)
            {
                mRecordEnabled = false;
            }
        }
    }

    public void StopRecording()
    {
        Debug.Log("Baked anim recording stopped: number of captured frames = " + (mCurrentFrame - 1));
        mRecordEnabled = false;

        // Slots started at 1, so the captured count is mCurrentFrame - 1. It goes into bytes 0 to
        // 3, which is where LoadAnim reads it.
        Buffer.BlockCopy(BitConverter.GetBytes(mCurrentFrame - 1), 0, mRecordingDataBytes, 0, 4);
    }

    public void SaveAnimation(string name)
    {
        // The whole 240000-byte buffer is written whatever the frame count. The file goes under
        // Resources/Prefabs/BakedMotion so that LoadAnim can find it through Resources.Load by the
        // same name.
        System.IO.File.WriteAllBytes(Environment.CurrentDirectory + "/Assets/Resources/Prefabs/BakedMotion/" + name + ".bytes", mRecordingDataBytes);
    }

    public void LoadAnim(string path)
    {
        Debug.Log("Trying to load baked anim: " + path);
        TextAsset anim = Resources.Load("Prefabs/BakedMotion/" + path) as TextAsset;
        
        if (anim == null)
        {
            Debug.Log("baked asset = null !");
            return;
        }
        // The first int is the frame count that StopRecording wrote into the header.
        mTotalFrames = BitConverter.ToInt32(anim.bytes, 0);
        mPositions = new Vector3[mTotalFrames];
        mVelocities = new Vector3[mTotalFrames];

        Debug.Log("Baked anim asset loaded: number of frames = " + mTotalFrames);

        // The whole file is reinterpreted as floats. Float index 6 is byte 24, the start of slot
        // 1, so key i reads floats 6+6i through 6+6i+5.
        float[] floatArr = new float[anim.bytes.Length / 4];

        Buffer.BlockCopy(anim.bytes, 0, floatArr, 0, anim.bytes.Length);

        for (int i = 0; i < mTotalFrames; i++)
        {
            mPositions[i].x = floatArr[6 + i * 6];
            mPositions[i].y = floatArr[6 + i * 6 + 1];
            mPositions[i].z = floatArr[6 + i * 6 + 2];

            mVelocities[i].x = floatArr[6 + i * 6 + 3];
            mVelocities[i].y = floatArr[6 + i * 6 + 4];
            mVelocities[i].z = floatArr[6 + i * 6 + 5];
        }
        float dist = Vector3.Distance(mPositions[0], mPositions[mTotalFrames - 1]);
        Debug.Log("Anim distance (first to last key) = " + dist);
    }

    public void Play()
    {
        Debug.Log("$$$$$ Play baked anim");

        if (mPositions == null)
        {
            Debug.Log("Can't play baked anim - motion frames = null");
            return;
        }
        // Playback snaps the object to the first key and resets the interpolation, so each call
        // starts from the beginning.
        transform.position = mPositions[0];
        mCurrentFrame = 0;
        mPlaying = true;
        mInterpTime = 0;
    }

    public void Stop()
    {
        Debug.Log("$$$$$ Stop baked anim");
        mPlaying = false;
    }
    public Vector3 GetCurrentFrameVelocity()
    {
        // Returns the velocity of the key being played, or the last key played once playback has
        // ended.
        return mVelocities[mCurrentFrame];
    }



}
