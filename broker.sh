#!/bin/sh
# Installs RabbitMQ where it is missing, enables its AMQP 1.0 plugin, starts it and waits until it answers.
set -e
if ! command -v rabbitmq-server >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y rabbitmq-server
fi
rabbitmq-plugins enable --offline rabbitmq_amqp1_0 >/dev/null
rabbitmq-diagnostics -q ping >/dev/null 2>&1 || rabbitmq-server -detached
for i in $(seq 120); do rabbitmqctl await_startup --timeout 60 >/dev/null 2>&1 && exit 0; sleep 0.5; done
echo "RabbitMQ did not start" >&2; exit 1
