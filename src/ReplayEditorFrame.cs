/*
 * Bundles one camera state with one frame per player ID and converts it to bytes and back. The
 * layout is the camera state, then the ID list, then each player's frame bytes in the same order
 * as the IDs.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using SkaterXL.Data;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

public class ReplayEditorFrame
{
    public CameraState cameraState;

    public List<string> playerIDs;
    public List<ReplayPlayerFrameHalfJobified> playerFrames;

    public static byte byteCode { get { return 45; } }

    public ReplayEditorFrame(CameraState cameraState)
    {
        this.cameraState = cameraState;
        playerIDs = new List<string>();
        playerFrames = new List<ReplayPlayerFrameHalfJobified>();
    }

    public ReplayEditorFrame(CameraState cameraState, List<string> playerIDs, List<ReplayPlayerFrameHalfJobified> playerFrames)
    {
        this.cameraState = cameraState;
        this.playerIDs = playerIDs;
        this.playerFrames = playerFrames;
    }

    /// <summary>
    /// A repeated ID is rejected with an error, which keeps IDs and frames index-aligned, one frame
    /// per ID.
    /// </summary>
    public void AddPlayerFrame(string playerID, ReplayPlayerFrameHalfJobified frame)
    {
        if (playerIDs.Contains(playerID))
        {
            Debug.LogError("Already added frame for player with id: " + playerID);
            return;
        }
        playerIDs.Add(playerID);
        playerFrames.Add(frame);
    }

    public static byte[] Serialize(object obj)
    {
        ReplayEditorFrame frame = (ReplayEditorFrame) obj;

        List<byte> result = new List<byte>();

        result.AddRange(ByteUtility.GetBytes(frame.cameraState));
        ByteUtility.AddStringArrayData(ref result, frame.playerIDs);

        // Reserves room for all frame data up front, summing each frame's dataLength.
        result.Capacity = result.Count + frame.playerFrames.Aggregate(0, (sum, f) => sum + f.dataLength);

        foreach (ReplayPlayerFrameHalfJobified pFrame in frame.playerFrames)
        {
            // Each frame's bytes come from CompleteSerializeJob and are appended in list order,
            // matching the ID order.
            byte[] data = pFrame.CompleteSerializeJob();
            result.AddRange(data);
        }

        return result.ToArray();
    }

    public static object Deserialize(byte[] data)
    {
        int offset = 0;
        CameraState cameraState = ByteUtility.ReadCameraState(data, ref offset);
        List <string> playerIds = ByteUtility.ReadStringArray(data, ref offset);
        List<ReplayPlayerFrameHalfJobified> playerFrames = new List<ReplayPlayerFrameHalfJobified>();

        // One frame is read per ID, and the offset advances by each frame's dataLength to reach
        // the next frame.
        for (int i = 0; i < playerIds.Count; i++)
        {
            ReplayPlayerFrameHalfJobified pFrame = ReplayPlayerFrameHalfJobified.DeserializeJobified(data, offset);
            offset = offset + pFrame.dataLength;
            playerFrames.Add(pFrame);
        }

        return new ReplayEditorFrame(cameraState, playerIds, playerFrames);
    }
}
