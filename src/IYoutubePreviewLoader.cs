/*
 * Declares how a preview loader receives downloaded sprites and its title, duration or video-count
 * texts.
 */
using UnityEngine;

public interface IYoutubePreviewLoader {
	void OnThumbnailDownload(Sprite sprite);
	void OnAvatarDownload(Sprite sprite);
	void SetTitleAndDuration(string title, string duration);
	void SetTitleAndNumberOfVideos(string title, string number);
}
