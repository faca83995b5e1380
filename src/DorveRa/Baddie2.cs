using UnityEngine;

namespace DorveRa
{
    /// <summary>
    /// A baddie of the swarm game: moves toward the player, may drop minions, and goes away when
    /// tapped, when it reaches the player, or when the wave or the game ends.
    /// </summary>
    public class Baddie2 : MonoBehaviour
    {
        public GameController2.baddieTypes type;
        public int damage = 1;

        public Baddie2 minion;
        public float timeBetweenMinions = 0;

        private GameController2 controller;
        private float minionTimer;
        // DecrementBaddieCount must be called only once per baddie.
        private bool isGone;

        void Start()
        {
            controller = FindObjectOfType<GameController2>();
        }

        void Update()
        {
            if (controller.isBetweenWaves || controller.health <= 0)
            {
                GoAway();
                return;
            }

            if (controller.isPaused)
            {
                return;
            }

            Vector3 target = controller.player.transform.position;
            transform.position = Vector3.MoveTowards(transform.position, target, controller.baddieSpeed * Time.deltaTime);

            if (timeBetweenMinions > 0)
            {
                minionTimer += Time.deltaTime;
                if (minionTimer >= timeBetweenMinions)
                {
                    minionTimer = 0;
                    controller.SpawnMinionAt(minion, transform.position);
                }
            }

            if (Vector3.Distance(transform.position, target) <= 1f)
            {
                controller.Damage(damage, transform.position);
                GoAway();
            }
        }

        public void Tap()
        {
            GoAway();
        }

        void GoAway()
        {
            if (!isGone)
            {
                isGone = true;
                controller.DecrementBaddieCount(this);
                Destroy(gameObject);
            }
        }
    }
}
