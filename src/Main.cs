/*
 * Runs one scene's find-the-items level: it builds items from the JSON asset, fades in, plays a
 * prolog dialog, then starts the inventory and timer. Finishing or running out of time locks
 * input, shows a complete or fail menu, and leaves through DoExit, which waits for both the card
 * effect and a screen fade before loading the next scene, the same scene or the main menu. Dialogs
 * go through ShowBoss and DoDialog, one line per button click. Input is gated by switching the
 * physics raycasters and the inventory's Active and Enabled flags together.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Main : GameBase
{
  [Tooltip("JSON file defining item locations for this scene")]
  public TextAsset Items;
  [Tooltip("Prefab used to create sprites")]
  public CurvedSprite SpriteTemplate;
  [Tooltip("Prefab used to create overlays")]
  public CurvedSprite OverlayTemplate;

  public ParticleSystem Cards;
  public AudioSource Music;

  /// <summary>
  /// Lowers volume linearly from its starting level; with volume 0.8 and time 3, it is 0.4 after
  /// 1.5 seconds. curTime is clamped to time, so volume settles at zero and the coroutine keeps
  /// yielding each frame.
  /// </summary>
  IEnumerator Fade(AudioSource music, float time)
  {
    var curTime = 0.0f;
    var startVolume = music.volume;
    while(true)
    {
      music.volume = startVolume * (1.0f - curTime / time);

      curTime += Time.deltaTime;
      if(curTime > time)
      {
        curTime = time;
      }

      yield return null;
    }
  }

  /// <summary>
  /// Blocks item clicks and inventory input, then starts the card effect, the music fade and, after
  /// pause seconds, the screen fade.
  /// </summary>
  void DoExit(float pause, float fade, Action func)
  {
    var Inventory = GetComponentInChildren<BaseInventory>(true);
    var Item_Cameras = FindObjectsOfType<PhysicsRaycaster>();
    if(Item_Cameras != null)
    {
      foreach(var cam in Item_Cameras)
      {
        cam.enabled = false;
      }
    }
    Inventory.Enabled = false;

    var Cardbow = Cards.GetComponent<CardEffect>();
    Cardbow.gameObject.SetActive(true);

    var count = 0;
    // Both the card effect and the screen fade call this; func runs only when the second of them
    // reports, so the scene change waits for both.
    Action finished = () =>
    {
      count += 1;
      if(count == 2)
      {
        func();
      }
    };
    Cardbow.OnFinished = finished;

    Cardbow.RampUp(0.0f, 0.0f);
    StartCoroutine(Fade(Music, fade));
    Utils.Wait.For(pause, () =>
    {
      Fader.FadeOut(fade, finished);
    });
  }

  /// <summary>
  /// A null line set calls done at once; otherwise every actor is hidden and indexed by GameObject
  /// name so DoDialog can show each speaker by key.
  /// </summary>
  void ShowBoss(Level.DialogLine[] lines, Action done)
  {
    if(lines != null)
    {
      var actors = new Dictionary<string, Transform>();

      var ActorCanvas = GetComponentInChildren<ActorRoot>(true);
      var acts = ActorCanvas.GetComponentInChildren<Actors>(true);
      for(int i = 0; i < acts.Length; i++)
      {
        actors[acts[i].name] = acts[i];
        acts[i].gameObject.SetActive(false);
      }

      StartCoroutine(DoDialog(lines, actors, done));
    }
    else
    {
      done();
    }
  }

  /// <summary>
  /// Fades the canvas group's alpha from start to end over time seconds, then sets end exactly,
  /// since the last frame's lerp may stop short of it.
  /// </summary>
  IEnumerator DoFade(float start, float end, float time, Transform curActor, CanvasGroup fader)
  {
    Color actor_color = Color.white;

    float curTime = 0.0f;
    while(curTime < time)
    {
      var alpha = Mathf.Lerp(start, end, curTime / time);
      fader.alpha = alpha;

      if(curActor != null)
      {
        actor_color.a = alpha;
      }

      curTime += Time.deltaTime;
      yield return null;
    }

    fader.alpha = end;
    if(curActor != null)
    {
      actor_color.a = end;
    }

  }

  IEnumerator DoDialog(Level.DialogLine[] lines, Dictionary<string, Transform> actors, Action done)
  {
    var ActorCanvas = GetComponentInChildren<ActorRoot>(true);
    // An empty line array skips straight to hiding the canvas and calling done.
    if(lines != null && lines.Length > 0)
    {
      ActorCanvas.gameObject.SetActive(true);

      var index = 0;

      var cont = false;
      Transform curActor = null;
      var Button = ActorCanvas.GetComponentInChildren<Button>();
      // Earlier listeners are cleared so a previous dialog's closure cannot set a stale flag.
      Button.onClick.RemoveAllListeners();
      Button.onClick.AddListener(() =>
      {
        cont = true;
      });

      var Text = ActorCanvas.GetComponentInChildren<Text>();
      var ActorFader = ActorCanvas.GetComponentInChildren<CanvasGroup>();

      while(index < lines.Length)
      {
        SkeletonAnimation[] animList = null;

        cont = false;
        Text.text = Localize.Instance.GetString(lines[index].Line);
        // A speaker with no matching actor throws KeyNotFoundException; the line's text still
        // shows, with no actor visible.
        try
        {
          if(curActor != null)
          {
            curActor.gameObject.SetActive(false);
          }
          curActor = actors[lines[index].Speaker];
          curActor.gameObject.SetActive(true);

          animList = curActor.GetComponentsInChildren<SkeletonAnimation>();
        }
        catch(KeyNotFoundException)
        {
          curActor = null;
        }

        // Only the first line fades the canvas in; later lines swap text and actor without fading.
        if(index == 0)
        {
          yield return StartCoroutine(DoFade(0.0f, 1.0f, 0.50f, curActor, ActorFader));
        }

        if(animList != null)
        {
          foreach(var anim in animList)
          {
            // Each skeleton plays its first listed animation while its line is shown, and is
            // cleared after the click.
            var first_anim = anim.skeleton.Data.Animations.First();
            anim.AnimationName = first_anim.Name;
          }
        }

        // Blocks until the button is clicked for this line.
        while(cont == false)
        {
          yield return null;
        }
        ++index;

        if(animList != null)
        {
          foreach(var anim in animList)
          {
            anim.AnimationName = null;
          }
        }
      }

      if(curActor != null)
      {
        curActor.gameObject.SetActive(false);
      }
      // The last actor is hidden before the fade out.
      yield return StartCoroutine(DoFade(1.0f, 0.0f, 0.50f, curActor, ActorFader));
    }

    ActorCanvas.gameObject.SetActive(false);
    done();
  }

  void CompleteLevel(Level level, Action<bool> continueOrExit)
  {
    // A level with nothing to find skips the complete menu and epilog and continues as if continue
    // were chosen.
    if(level.TotalToFind == 0)
    {
      continueOrExit(true);
    }
    else
    {
      var CompleteMenu = GetComponentInChildren<MenuRoot>().GetComponentInChildren<CompleteMenu>(true);
      // Both choices play the epilog first; only the flag passed to continueOrExit differs.
      CompleteMenu.Show(level, () =>
      {
        ShowBoss(level.Epilog, () =>
        {
          continueOrExit(true);
        });
      }, () =>
      {
        ShowBoss(level.Epilog, () =>
        {
          continueOrExit(false);
        });
      });
    }
  }

  void FailLevel(Level level, Action<bool> retryOrExit)
  {
    var FailMenu = GetComponentInChildren<MenuRoot>().GetComponentInChildren<FailMenu>(true);
    FailMenu.Show(level, () =>
    {
      retryOrExit(true);
    }, () =>
    {
      retryOrExit(false);
    });
  }

  void ShowFinish(Level level, Action done)
  {
    // Overlay cameras are switched on and the reticle layer is masked out of the main cameras
    // while the finish menu is up; both are restored before done.
    foreach(var cam in OverlayCamera)
    {
      cam.gameObject.SetActive(true);
    }
    foreach(var cam in MainCamera)
    {
      cam.cullingMask &= ~ReticleLayer;
    }

    var FinishGameMenu = GetComponentInChildren<MenuRoot>().GetComponentInChildren<FinishGameMenu>(true);
    FinishGameMenu.Show(level, () =>
    {
      foreach(var cam in OverlayCamera)
      {
        cam.gameObject.SetActive(false);
      }
      foreach(var cam in MainCamera)
      {
        cam.cullingMask |= ReticleLayer;
      }
      done();
    });
  }

  protected override void Awake()
  {
    base.Awake();

    {
      // The inventory starts inactive and disabled; DoStart turns it on only after the prolog.
      var Inventory = GetComponentInChildren<BaseInventory>(true);
      Inventory.Active = false;
      Inventory.Enabled = false;
    }

    // Falls back to the first AudioSource found when none is assigned.
    if(Music == null)
    {
      Music = FindObjectOfType<AudioSource>();
    }

    {
      var Cardbow = Cards.GetComponent<CardEffect>();
      Cardbow.Hide();
    }
  }

  protected override void DoStart()
  {
    var phys = FindObjectsOfType<PhysicsRaycaster>();
    // Item clicks stay off until the fade-in and prolog finish.
    SetItemsEnabled(phys, false);

    Fader.Hide();

    var items = GetComponentInChildren<ItemRoot>();
    var backgrounds = GetComponentInChildren<ForegroundRoot>();
    CurvedPlane parent = null;
    if(backgrounds != null)
    {
      parent = backgrounds.GetComponent<CurvedPlane>();
    }

    InitializeObjs(Items.text, SpriteTemplate, OverlayTemplate, parent, items.transform, (Level level, List<GazableSprite> spawned) =>
    {
      Fader.FadeIn(0.50f, () =>
      {
        var hintCount = 0;
        var Inventory = GetComponentInChildren<BaseInventory>(true);

        if(level.Hint != null)
        {
          // Each inventory click counts; the hint activates only when the count hits exactly
          // level.Hint.Count.
          Inventory.OnItemClicked += (Inventory.IItem item) =>
          {
            hintCount += 1;
            if(hintCount == level.Hint.Count)
            {
              Inventory.ActivateHint();
            }
          };
          // On the hint message, input is locked while the hint dialog plays and unlocked
          // afterwards; the count check keeps earlier messages from starting it.
          BroadcastManager.Instance.Register<Inventory.HintAvailableMessage>((Inventory.HintAvailableMessage m) =>
          {
            if(hintCount == level.Hint.Count)
            {
              SetItemsEnabled(phys, false);
              Inventory.Active = false;
              Inventory.Enabled = false;
              ShowBoss(level.Hint.Dialog, () =>
              {
                SetItemsEnabled(phys, true);
                Inventory.Active = true;
                Inventory.Enabled = true;
              });
            }
          });
        }

        var Ground = GetComponentInChildren<GroundMenu>(true);
        var Timer = GetComponentInChildren<Timer>(true);

        Ground.OnQuit = () =>
        {
          Ground.gameObject.SetActive(false);

          DoExit(1.0f, 3.0f, () =>
          {
            StartCoroutine(Utils.Load.SceneAsync("Main Menu New", null));
          });
        };
        Ground.OnPause = (bool paused) =>
        {
          if(paused == true)
          {
            Timer.Pause();
          }
          else
          {
            Timer.Resume();
          }

          // Reads Timer.Paused after Pause or Resume, so hiding items and blocking clicks follow
          // the timer's actual state.
          Inventory.HideItems(Timer.Paused);
          SetItemsEnabled(phys, Timer.Paused == false);
        };

        Inventory.Initialize(level.TotalToFind, level.Complete.Key, spawned);
        // The finish and time-up handlers are attached and the timer set only after the prolog
        // ends.
        ShowBoss(level.Prolog, () =>
        {
          Inventory.OnFinished = () =>
          {
            SetItemsEnabled(phys, false);
            Inventory.Active = false;
            Inventory.Enabled = false;

            // The unlocked mission is saved, and made current, before the complete menu appears,
            // so it persists whichever button is pressed.
            if(string.IsNullOrEmpty(level.Complete.Unlock) == false)
            {
              var unlock = Utils.Parse.Enum(level.Complete.Unlock, eUnlockMission.Mission1);
              PlayerPrefs.SetInt(unlock.ToString(), 1);
              PlayerPrefs.SetString("CurrentMission", unlock.ToString());
            }

            CompleteLevel(level, (bool cont) =>
            {
              // With no unlock and no next level, the full exit runs and the finish menu shows
              // before the main menu.
              if(string.IsNullOrEmpty(level.Complete.Unlock) && string.IsNullOrEmpty(level.Complete.NextLevel))
              {
                DoExit(3.0f, 3.0f, () =>
                {
                  ShowFinish(level, () =>
                  {
                    StartCoroutine(Utils.Load.SceneAsync("Main Menu New", null));
                  });
                });
              }
              else if(cont && string.IsNullOrEmpty(level.Complete.NextLevel) == false)
              {
                Fader.FadeOut(0.25f, () =>
                {
                  StartCoroutine(Utils.Load.SceneAsync(level.Complete.NextLevel, null));
                });
              }
              else
              {
                DoExit(3.0f, 3.0f, () =>
                {
                  StartCoroutine(Utils.Load.SceneAsync("Main Menu New", null));
                });
              }
            });
          };

          Timer.OnTimeUp = () =>
          {
            SetItemsEnabled(phys, false);
            Inventory.Active = false;
            Inventory.Enabled = false;
            FailLevel(level, (bool retry) =>
            {
              DoExit(3.0f, 3.0f, () =>
              {
                if(retry)
                {
                  // Retrying reloads the active scene by name.
                  StartCoroutine(Utils.Load.SceneAsync(SceneManager.GetActiveScene().name, null));
                }
                else
                {
                  StartCoroutine(Utils.Load.SceneAsync("Main Menu New", null));
                }
              });
            });
          };

          // Nothing to find finishes the level at once, without starting the timer.
          if(level.TotalToFind == 0)
          {
            Inventory.OnFinished();
          }
          else
          {
            Timer.SetTime(level.Time);

            Inventory.Active = true;
            // A timer already paused keeps the inventory and item clicks disabled.
            Inventory.Enabled = Timer.Paused == false;
            SetItemsEnabled(phys, Timer.Paused == false);
          }
        });
      });
    });
  }
}
